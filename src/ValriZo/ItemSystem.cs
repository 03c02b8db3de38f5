/*
 * Handles the "item" message channel: Init fetches the skill system and binds the "use" and "gain"
 * messages. useItem sends a "use" request carrying seat, id, name, type and value, and both
 * incoming handlers only log the payload.
 */
namespace ValriZo
{
    public class ItemSystem : BaseSystem
    {
        private  JallaNia.SkillSystem m_SkillSystem;

        public ItemSystem(GameClient gameClient) : base(gameClient, "item")
        {
               
        }
        
        /// <summary>
        /// The handlers are bound here rather than in the constructor, so Init must run before item
        /// messages arrive.
        /// </summary>
        public override void Init()
        {
            m_SkillSystem = m_GameClient.getSkillSystem();
            
            Register("use", onUseItem);
            Register("gain", onGainItem);
        }

        public void useItem(int seat, string name, int id, int type, int value) 
        {
            JSON data = new JSON();
            data["seat"] = seat;
            data["id"] = id;
            data["name"] = name;
            data["type"] = type;
            data["value"] = value;
            Send("use", data);
            Debug.Log("ItemSystem useItem:" + data.serialized, Debug.PrintLevel.all);
        }

        public void onUseItem(JSON data) 
        {
            Debug.Log("ItemSystem onUseItem:" + data.serialized, Debug.PrintLevel.all);
        }

        public void onGainItem(JSON data)
        {
            Debug.Log("ItemSystem onGainItem:" + data.serialized, Debug.PrintLevel.all);   
        }
             
    }
}
