/*
 * Holds the fixed string names used by the fish system. FishSystemCmd lists its command names, and
 * FishData lists the keys of its payloads. Each field's value is the same as the field's own name,
 * so for example cmd.fish_out gives "fish_out".
 */
namespace ValriZo
{
    /// <summary>Commands of the "fish" socket system.</summary>
    public class FishSystemCmd
    {
        /// <summary>
        /// These are instance fields, not constants, so a FishSystemCmd must be created before its
        /// names can be read. They are also writable, so each instance can hold its own values.
        /// </summary>
        public string fish_create = "fish_create";
        public string fish_script = "fish_script";
        public string fish_script_time = "fish_script_time";
        public string fish_event = "fish_event";
        public string fish_script_event = "fish_script_event";
        public string fish_scene = "fish_scene";
        public string fish_feature_event = "fish_feature_event";
        public string fish_out = "fish_out";
    }

    /// <summary>Field keys of the "fish" system's payloads; "fish" and "fish_group" also name the script types.</summary>
    public class FishData
    {
        /// <summary>
        /// As with the commands, these are writable instance fields that start equal to their
        /// names.
        /// </summary>
        public string current = "current";
        public string scene = "scene";
        public string fish_group = "fish_group";
        public string fish = "fish";
        public string script_type = "script_type";
        public string id = "id";
        public string type = "type";
        public string sub_type = "sub_type";
        public string frame = "frame";
        public string feature = "feature";
        public string position = "position";
        public string x = "x";
        public string y = "y";
        public string o = "o";
        public string size = "size";
        public string min_bet = "min_bet";
        public string teleport = "teleport";
        public string path = "path";
    }
}
