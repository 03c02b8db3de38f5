/*
 * Serializable holder with one GuildSystem and one PlayTogetherSystem field; the constructor
 * leaves both null.
 */
using System;

namespace TorvoVel
{
    [System.Serializable]
    public class LobbySystems
    {
        public GuildSystem GuildSystem;
        public PlayTogetherSystem PlayTogetherSystem;

        public LobbySystems()
        {

        }
    }

}
