using System.Collections.Generic;
using System.IO;

namespace EntityLibrary
{
    /// <summary>
    /// The fish tables' static tables, each loaded once from its binary stream (see TableLoader) and
    /// empty until then.
    /// </summary>
    public static class TableManager
    {
        static GenericTable<GunTemplate> s_GunTemplate = new GenericTable<GunTemplate>();
        static GenericTable<Parameter> s_Parameter = new GenericTable<Parameter>();
        static GenericTable<BetLevel> s_BetLevel = new GenericTable<BetLevel>();
        static GenericTable<FishAwardTemplate> s_FishAwardTemplate = new GenericTable<FishAwardTemplate>();
        static GenericTable<FishInfoOdds> s_FishInfoOdds = new GenericTable<FishInfoOdds>();
        static GenericTable<SkillTipMsg> s_SkillTipMsg = new GenericTable<SkillTipMsg>();

        /// <summary>Table names, as the loader finds their streams.</summary>
        public static readonly string[] TableNames = { "GunTemplate", "Parameter", "BetLevel", "FishAwardTemplate", "FishInfoOdds", "SkillTipMsg" };

        /// <summary>Loads the named table from stream; false when the name is unknown or the stream is bad.</summary>
        public static bool Load(string name, MemoryStream stream)
        {
            switch (name)
            {
                case "GunTemplate": return s_GunTemplate.Load(stream, new GunTemplate());
                case "Parameter": return s_Parameter.Load(stream, new Parameter());
                case "BetLevel": return s_BetLevel.Load(stream, new BetLevel());
                case "FishAwardTemplate": return s_FishAwardTemplate.Load(stream, new FishAwardTemplate());
                case "FishInfoOdds": return s_FishInfoOdds.Load(stream, new FishInfoOdds());
                case "SkillTipMsg": return s_SkillTipMsg.Load(stream, new SkillTipMsg());
            }
            return false;
        }

        /// <summary>Empties every table (leaving the fish game).</summary>
        public static void Reset()
        {
            s_GunTemplate = new GenericTable<GunTemplate>();
            s_Parameter = new GenericTable<Parameter>();
            s_BetLevel = new GenericTable<BetLevel>();
            s_FishAwardTemplate = new GenericTable<FishAwardTemplate>();
            s_FishInfoOdds = new GenericTable<FishInfoOdds>();
            s_SkillTipMsg = new GenericTable<SkillTipMsg>();
        }

        public static GenericTable<GunTemplate> GetGunTemplateTable() { return s_GunTemplate; }

        public static GunTemplate GetGunTemplate(uint level) { return s_GunTemplate.GetData(level); }

        public static BetLevel GetBetLevel(uint level) { return s_BetLevel.GetData(level); }

        public static FishAwardTemplate GetFishAwardTemplate(uint id) { return s_FishAwardTemplate.GetData(id); }

        public static GenericTable<FishInfoOdds> GetFishInfoOddsTable() { return s_FishInfoOdds; }

        /// <summary>The parameter row (the first one); an all-zero row while the table is not loaded.</summary>
        public static Parameter GetParameterData()
        {
            foreach (Parameter row in s_Parameter.Values)
            {
                return row;
            }
            return new Parameter();
        }

        /// <summary>The tip of a skill at a level, or null.</summary>
        public static SkillTipMsg GetSkillTipMsg(ushort skillID, ushort level)
        {
            foreach (SkillTipMsg row in s_SkillTipMsg.Values)
            {
                if (row.SkillID == skillID && row.Level == level)
                {
                    return row;
                }
            }
            return null;
        }
    }
}
