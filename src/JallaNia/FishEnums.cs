namespace JallaNia
{
    /// <summary>Commands a seat's weapon-card UI takes (PlayerUICtrl.SendWeaponCardUICommand).</summary>
    public enum WeaponCardUIAction
    {
        Init,
        SetData,
        ShowUI,
        CloseUI,
        SetClickable,
        DisplayUseCount,
        StartCoolDown,
        CountDownStart,
        CountDownEnd,
        ResetBet,
        DeclareFinish,
        HideDeclareBoard,
    }

    /// <summary>Kinds of system message the SystemMsgManager shows.</summary>
    public enum ESystemMsgType
    {
        NormaldMsg,
        SkillCardMsg,
        SkillShootMsg,
    }

    /// <summary>A tournament's state as the server sends it: ready, playing, over, then waiting for the prizes.</summary>
    public enum TourStatus
    {
        None = 0,
        Game_Ready = 1,
        Gaming = 2,
        GameOver = 3,
        Wait_Prize = 4,
    }

    /// <summary>What a tip shows: a fixed text, the VIP rule or a skill's tip.</summary>
    public enum ETipType
    {
        None,
        Fixed,
        VIP,
        Skill,
    }

    /// <summary>Result of a weapon-card request; anything else is a refusal.</summary>
    public enum ServerReturnStatus
    {
        Succeeded = 0,
    }

    /// <summary>The drill card's "switch": put away or equipped.</summary>
    public enum DrillSwitch
    {
        CloseDrill = 0,
        OpenDrill = 1,
    }
}
