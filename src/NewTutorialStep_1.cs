using UnityEngine;

/// <summary>
/// Default step that uses the base behaviour unchanged.
/// </summary>
public class NewTutorialStep_1 : NewTutorialStepBase {

    // Use this for initialization
    public override void Start() {
        base.Start();
    }

    //新手導引骨架
    public override void Root() {
        base.Root();

    }

}
