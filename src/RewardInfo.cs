/*
 * Exposes public references to reward-related game objects, UI images and texts, and defines no
 * behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardInfo : MonoBehaviour
{
	public GameObject reward;
	public UnityEngine.GameObject imageObject;
	public UnityEngine.GameObject textObject;
	public GameObject imageTextObject;
	public Image iconFull;
	public Text textFull;
	public Image icon;
	public Text label;
}
