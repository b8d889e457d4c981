/// <summary>
/// Enum naming four client kinds: server, editor, WebGL and standalone.
/// </summary>
public enum ClientType
{
    Server,
    Editor,
    WebGL,
    Standalone
}
