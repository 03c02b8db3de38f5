/*
 * Declares the enums the arena code uses to tag tutorials, room states, ranking tabs and rows, and
 * currency kinds; it holds no logic.
 */
using UnityEngine;

namespace Arena {
    public enum ToturialType {
        LOBBY,
        ROOMINFO,
    }
    
    // *********************************
        public enum RoomStatus {
        /// <summary>
        /// No member is 0. A zero-initialized RoomStatus therefore matches no name and is not NONE.
        /// </summary>
        NONE = -1,                        
        JOIN = 1,                         
        RECOVERY = 2,                     
        CLOSED = 3,      /// <推進結果到結算中          
        NEED_DOWNLOAD = 4,
    }
    
    public enum DisplayTab{
        CURRENT,
        TOP
    }
    
    public enum RankBGType{        
        TOP1,
        TOP2,
        TOP3,
        SELF,
        OTHERS,
        
    }
    
    public enum CurrencyType{
        /// <summary>
        /// Each value is set explicitly, so reordering the members keeps their numbers.
        /// </summary>
        COIN = 0,
        TICKET = 1,
        GEM = 2,
        FreePass = 3
    }
    
    public enum RankItemType{
        TOP,
        CURRENT,
        /// <summary>
        /// BESTRANK shares value 0 with TOP, so the two compare equal and either name may print for
        /// 0.
        /// </summary>
        BESTRANK = TOP,
    }
    
    public enum RankOwnedType{
        SELF,
        OTHERS,
    }
}
