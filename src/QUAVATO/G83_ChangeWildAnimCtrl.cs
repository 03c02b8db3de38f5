namespace QUAVATO
{
   using UnityEngine;
   /// <summary>
   /// G83 Change wild anim ctrl.
   /// </summary>
   public class G83_ChangeWildAnimCtrl : UGUI_Sprite_Animation
   {
      /// <summary>
      /// The ID is serialized for the Inspector; nothing in this class reads it.
      /// </summary>
      [SerializeField]
      private int m_ID;
   }
}
