/*
 * Singleton that removes a gem game by deleting the asset stored under its ID. It logs the same
 * delete event as machine removal and clears no recovery data.
 */
namespace GameCenter
{
    public class DeleteGemGameMessageCtrl 
    {
        private static DeleteGemGameMessageCtrl _Instance = new DeleteGemGameMessageCtrl();
        public static DeleteGemGameMessageCtrl Instance
        {
            get { return _Instance; }
        }

        public void DoDelectGemGame(string _gemGameID)
        {
            Debug.Log("Start DoDelectGemGame :: " + _gemGameID, Debug.PrintLevel.all);
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.DELETE_MACHINE, string.Empty, string.Empty, false);
            AstHandler.Instance.DeleteAsset(_gemGameID);
            Debug.Log("End DoDelectGemGame :: " + _gemGameID, Debug.PrintLevel.all);
        }
    }
}
