//error info when network error or timeout!!
public class ErrorInfo {
    public ErrorType m_ErrorType;
    public int m_iErrorCode;
    public Ark.ArkConnModule m_www;
    public CMD m_CMDType = CMD.DEFAULT;
    /// <summary>
    /// www and cmdType are optional and default to null and CMD.DEFAULT, so an error with no
    /// connection or command can still be built.
    /// </summary>
    public ErrorInfo(ErrorType errorType, int iErrorCode, Ark.ArkConnModule www = null, CMD cmdType = CMD.DEFAULT) {
        m_ErrorType = errorType;
        m_iErrorCode = iErrorCode;
        m_www = www;
        m_CMDType = cmdType;
    }

}
