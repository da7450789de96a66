/// <summary>
/// A line of text for the player.
/// </summary>
public class Message
{
    public string text;

    public Message(string text)
    {
        this.text = text;
    }
}
