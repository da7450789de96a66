using UnityEngine;

/// <summary>
/// Shows the indicator of the object last hit and the messages for the player.
/// </summary>
public class UI : MonoBehaviour
{
    public bool isShowIndicator;
    public Sprite indicatorIcon;
    public string indicatorName;
    public float indicatorValue;
    public float indicatorMax;
    public string message;

    public void change_indicator(Sprite icon, string name, float value, float max)
    {
        indicatorIcon = icon;
        indicatorName = name;
        indicatorValue = value;
        indicatorMax = max;
    }

    void Update()
    {
        // One queued message a frame; the last one stays shown.
        if (MessageQueue.messages.Count > 0) message = MessageQueue.messages.Dequeue().text;
    }
}
