/*
 * Fills one player's row on the end-of-match scoreboard: avatar, nickname, score,
 * kills/deaths/assists, earned chest keys and a report button. Optional fields such as the
 * background, score, kda, key template and report button are skipped when they are not assigned.
 * Set also stores the callback, the bot flag and the player id, and a report click passes the card
 * itself back through that callback.
 */
using DalriVex.FlatArmy2;
using DalriVex.FlatArmy2.Character;
using UnityEngine;
using UnityEngine.UI;

public class EndGamePlayerCard : MonoBehaviour
{
    public Image backgroundImg;

    public Image avatarImg;

    public Text nickname;

    public Text score;

    public Text kda;

    public Button reportButton;
    public bool isBot;
    public string pid;

    [SerializeField]
    private GameObject keyPrefab;

    [SerializeField]
    private Sprite defaultBg;

    [SerializeField]
    private Sprite localPlayerBg;

    [SerializeField]
    private Sprite teamBg;

    [SerializeField]
    private bool isListItem;               

    /// <summary>
    /// Set assigns this callback, and Start wires the report button to invoke it with this card.
    /// </summary>
    private System.Action<EndGamePlayerCard> reportCallback;
    private Color textNoLocalColor = new Color32(255, 255, 255, 158);
    private void Start()
    {
        if(reportButton != null)
            reportButton.onClick.AddListener(ReportClick);

        if (keyPrefab != null)
            keyPrefab.SetActive(false);
    }

    void ReportClick()
    {
        reportCallback?.Invoke(this);
    }

    public void Set(EndGameStat gameStat, EndGamePlayerStat stat, System.Action<EndGamePlayerCard> reportCallback, bool removeButtonReport = false)
    {
        // Whether this is the local player decides the background, the translucent text colour and
        // whether reporting is allowed.
        var isLocalPlayer = (gameStat.localPlayer == stat);
        avatarImg.sprite = stat.avatar;

        if (keyPrefab != null)
        {
            keyPrefab.SetActive(false);
            // Makes one clone of the hidden key template for each earned key; the template itself
            // stays inactive.
            for (int i = 0; i < stat.chestKeyCount; i++)
            {
                var keyObject = keyPrefab.ClonePrefab(true);
                keyObject.SetActive(true);
            }
        }

        if (backgroundImg != null)
        {
            backgroundImg.sprite = defaultBg;

            if (isLocalPlayer) {
                backgroundImg.sprite = localPlayerBg;
            }
        }

        if (score != null) {
            score.text = stat.scorePersonal.ToString("0");
            if (!isLocalPlayer) score.color = textNoLocalColor;
        }
            

        if (kda != null) {
            // Joins kills, deaths and assists with slashes, for example 7/2/4.
            kda.text = stat.kills.ToString("0") + "/" + stat.deaths.ToString("0") + "/" + stat.assists.ToString("0");
            if (!isLocalPlayer) kda.color = textNoLocalColor;
        }


        nickname.text = stat.nickname;

        if (isListItem) {
            if (!isLocalPlayer) nickname.color = textNoLocalColor;
            nickname.fontStyle = !isLocalPlayer ?  FontStyle.Normal : FontStyle.Bold;          
        }

        this.reportCallback = reportCallback;
        this.isBot = stat.isBot;
        if (!isBot)
        {
            this.pid = stat.pid;
        }
        else {
            // All bots share the id "bot" instead of their stat pid.
            this.pid = "bot";
        }

        if (reportButton != null) {
            reportButton.gameObject.SetActive(!removeButtonReport);
            // In offline mode, or on the local player's own card, the button is hidden even when
            // removeButtonReport is false.
            if (Main.Instance.IsOfflineMode || isLocalPlayer)
            {
                if(!removeButtonReport)
                    reportButton.gameObject.SetActive(false);
            }                
        }
        
    }
}
