using System.Collections.Generic;

/// <summary>
/// 消息中心: named messages sent to the handlers listening for them.
/// </summary>
public static class MessageCenter
{
    public delegate void MessageHandler(MessageEntity msgEntity);

    private static readonly Dictionary<string, List<MessageHandler>> _listeners = new Dictionary<string, List<MessageHandler>>();

    /// <summary>
    /// 添加监听
    /// </summary>
    public static void AddMsgListener(string msgName, MessageHandler handler)
    {
        if (!_listeners.TryGetValue(msgName, out List<MessageHandler> handlers))
        {
            handlers = new List<MessageHandler>();
            _listeners.Add(msgName, handlers);
        }
        handlers.Add(handler);
    }

    /// <summary>
    /// 移除监听
    /// </summary>
    public static void RemoveMsgListener(string msgName, MessageHandler handler)
    {
        if (_listeners.TryGetValue(msgName, out List<MessageHandler> handlers))
        {
            handlers.Remove(handler);
        }
    }

    /// <summary>
    /// 发送消息. The handlers are called from a copy of the list, so one may remove itself.
    /// </summary>
    public static void DispatchMessage(string msgName, MessageEntity msgEntity = null)
    {
        if (!_listeners.TryGetValue(msgName, out List<MessageHandler> handlers))
        {
            return;
        }
        foreach (MessageHandler handler in handlers.ToArray())
        {
            handler(msgEntity);
        }
    }
}
