/// <summary>
/// Value kinds numbered 0 to 6: five primitive types, String, and GetString.
/// </summary>
public enum DataType
{
    Uint = 0,
    Int = 1,
    Long = 2,
    Double = 3,
    Bool = 4,
    String = 5,
    GetString = 6,
}
