/// <summary>Music clip indexes of the AudioCtrlManager of the scratch-card scenes.</summary>
public enum Music
{
    Bgm3 = 3,
    Bgm4 = 4,
    Bgm6 = 6,
}

/// <summary>Sound clip indexes of the AudioCtrlManager of the scratch-card scenes.</summary>
public enum Sound
{
    Btn5 = 5,
}
