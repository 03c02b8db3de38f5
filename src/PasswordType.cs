/// <summary>
/// Kind of code that guesses a MeowBoss cat-shop item ("pw_type" of the item): NUMBER codes have a
/// fixed number of digits, CHAR codes any length. The numbers are this client's own choice and
/// must agree with the game-server stand-in.
/// </summary>
public enum PasswordType
{
    NUMBER = 0,
    CHAR = 1,
}
