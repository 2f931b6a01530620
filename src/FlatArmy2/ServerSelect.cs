/*
 * Flips the test-server option and reloads the game data each time the slider rises above 0.8.
 * isPast stops a slider held at the top from toggling again until it drops back below 0.8.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2
{
    public class ServerSelect : MonoBehaviour
    {
        void Start()
        {
            GetComponent<Slider>().onValueChanged.AddListener(OnChange);
        }

        bool isPast;

        public void OnChange(float value)
        {
            if (value > 0.8f && !isPast)
            {
                Options.IsServerTest = !Options.IsServerTest;

                Main.Instance.StateMachine.ChangeState("LoadDataState");
            }
            isPast = value > 0.8f;
        }
    }
}
