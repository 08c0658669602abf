/// <summary>
/// 消息内容: who sent the message and its values.
/// </summary>
public class MessageEntity
{
    public object Sender;

    public object[] Value;

    public MessageEntity(object sender, params object[] value)
    {
        Sender = sender;
        Value = value;
    }
}
