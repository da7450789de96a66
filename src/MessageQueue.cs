using System.Collections.Generic;

/// <summary>
/// Messages waiting for the UI to show them in turn.
/// </summary>
public static class MessageQueue
{
    public static readonly Queue<Message> messages = new Queue<Message>();

    public static void Add(Message message)
    {
        messages.Enqueue(message);
    }
}
