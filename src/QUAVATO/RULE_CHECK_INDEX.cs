namespace QUAVATO
{
    /// <summary>G89's special symbol rules, as indexes of SymbolShowPrefabRule.SpecialSymbolRuleList.</summary>
    public enum RULE_CHECK_INDEX
    {
        Bonus = 0,
    }
}
