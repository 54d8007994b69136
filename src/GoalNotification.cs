using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A short notice of a goal, a bomb or a taken flag, hidden again after a few seconds.
/// </summary>
public class GoalNotification : MonoBehaviour
{
    private const float SHOW_TIME = 3f;

    public static GoalNotification instance;

    [SerializeField] private GameObject panel;
    [SerializeField] private Text messageLabel;

    private void Awake()
    {
        instance = this;
        panel.SetActive(false);
    }

    /// <summary>
    /// teamA is false for an own goal.
    /// </summary>
    public void ShowGoal(PlayerDot shooter, bool teamA)
    {
        Show(GameManager.GM.language.GetLockit(teamA ? "#goal" : "#own_goal", shooter.Name), shooter.DotColor);
    }

    public void ShowGoal(int team, bool isBluePlayer)
    {
        Show(GameManager.GM.language.GetLockit(team == 0 ? "#blue_team_scores" : "#red_team_scores"), team == 0 ? Color.blue : Color.red);
    }

    public void ShowFlagTaken(int team)
    {
        Show(GameManager.GM.language.GetLockit(team == 1 ? "#blue_flag_taken" : "#red_flag_taken"), team == 1 ? Color.blue : Color.red);
    }

    private void Show(string message, Color color)
    {
        messageLabel.text = message;
        messageLabel.color = color;
        panel.SetActive(true);
        CancelInvoke("Hide");
        Invoke("Hide", SHOW_TIME);
    }

    private void Hide()
    {
        panel.SetActive(false);
    }
}
