using System.Collections;
using UnityEngine;

namespace Arena
{
    /// <summary>
    /// The room tiles of the arena lobby: one ArenaLobbyRoom per room of the lobby reply, the room the
    /// player holds a seat in first; tells the lobby when the tiles are built. A tile whose game is not
    /// downloaded yet downloads it (the machine's bundle) when tapped, showing its progress until done.
    /// </summary>
    public class ArenaLobbyRoomManager : CommonGridListView<ArenaLobbyRoom, JSON>
    {
        private VoidJSONCallBack m_ClickEnter;
        private VoidBoolCallBack m_RoomClosed;
        private int m_iFrameIndex;

        public void Setup(JSON[] _rooms, VoidJSONCallBack _clickEnter, int _iFrameIndex, string _strEnterRoomID,
            VoidBoolCallBack _setupFinished, VoidBoolCallBack _roomClosed)
        {
            Clean();
            m_ClickEnter = _clickEnter;
            m_RoomClosed = _roomClosed;
            m_iFrameIndex = _iFrameIndex;
            int iIndex = 0;
            for (int i = 0; i < _rooms.Length; i++)
            {
                if (!string.IsNullOrEmpty(_strEnterRoomID) && _rooms[i].ToString("room_id") == _strEnterRoomID)
                {
                    AppendListItem(_rooms[i], iIndex++);
                }
            }
            for (int i = 0; i < _rooms.Length; i++)
            {
                if (string.IsNullOrEmpty(_strEnterRoomID) || _rooms[i].ToString("room_id") != _strEnterRoomID)
                {
                    AppendListItem(_rooms[i], iIndex++);
                }
            }
            if (_setupFinished != null)
            {
                _setupFinished(true);
            }
        }

        public void Clean()
        {
            RemoveAllListItems();
        }

        /// <summary>During the lobby tutorial the room list stays at its start and does not scroll.</summary>
        public void SetArenmaRoomGridForTutorial()
        {
            if (m_DragPanel != null)
            {
                m_DragPanel.ResetPosition();
                m_DragPanel.enabled = false;
            }
        }

        protected override ArenaLobbyRoom InitData(GameObject newObj, JSON data)
        {
            ArenaLobbyRoom room = newObj.GetComponent<ArenaLobbyRoom>();
            if (room != null)
            {
                newObj.SetActive(true);
                room.SetData(data, m_ClickEnter, m_iFrameIndex, Download, m_RoomClosed);
            }
            return room;
        }

        private void Download(ArenaLobbyRoom room)
        {
            StartCoroutine(DownloadGame(room));
        }

        private IEnumerator DownloadGame(ArenaLobbyRoom room)
        {
            room.DisplayDownloadBar(true);
            AstHandler.Instance.StartDownload(room.m_strGameName);
            while (room != null && !AstHandler.Instance.GetIsDone(room.m_strGameName))
            {
                yield return null;
            }
            if (room != null)
            {
                room.UpdateDownloadProgress(1f, 1f, true);
            }
        }
    }
}
