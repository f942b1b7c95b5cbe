/// <summary>
/// Plain record of class, method, name, message, a nullable success flag and a time.
/// </summary>
public class TestItem
{
    public string ClassName;
    public string MethodName;
    public string Name;
    public string Message;
    public bool? Success;
    public float time;
}
