/// <summary>
/// Two button function kinds, Label and Text, with explicit values 0 and 1.
/// </summary>
public enum BtnFuncType
{
    Label = 0,
    Text = 1,
}
