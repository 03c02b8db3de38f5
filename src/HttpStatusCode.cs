/// <summary>
/// What NetCnct.GetHttpStatusCode returns when no STATUS header gives the real code:
/// NORMAL (0) when the reply has no headers, WWW_ERROR when there is no request at all.
/// </summary>
public enum HttpStatusCode
{
	WWW_ERROR = -1,
	NORMAL = 0,
}
