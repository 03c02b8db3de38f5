using System;

namespace ValriZo
{
    /// <summary>
    /// The "dailyrank" socket system: pages of today's and yesterday's ranking, the session info and
    /// the settlement push, each handed on unchanged to its event.
    /// </summary>
    public class DailyRankSystem : BaseSystem
    {
        public Action<JSON> onNowEvent;
        public Action<JSON> onLastEvent;
        public Action<JSON> onSettleEvent;
        public Action<JSON> onInfoEvent;

        public DailyRankSystem(GameClient gameClient) : base(gameClient, "dailyrank")
        {
        }

        public override void Init()
        {
            Register("now", data => Raise(onNowEvent, data));
            Register("last", data => Raise(onLastEvent, data));
            Register("settle", data => Raise(onSettleEvent, data));
            Register("info", data => Raise(onInfoEvent, data));
        }

        public override void OnDestroy()
        {
            onNowEvent = onLastEvent = onSettleEvent = onInfoEvent = null;
        }

        /// <summary>Asks for count rows of today's ranking from index start.</summary>
        public void now(int start, int count)
        {
            Send("now", Page(start, count));
        }

        /// <summary>Asks for count rows of the last session's ranking from index start.</summary>
        public void last(int start, int count)
        {
            Send("last", Page(start, count));
        }

        public void info()
        {
            Send("info", new JSON());
        }

        static JSON Page(int start, int count)
        {
            JSON req = new JSON();
            req["start"] = start;
            req["count"] = count;
            return req;
        }

        static void Raise(Action<JSON> handler, JSON data)
        {
            if (handler != null)
            {
                handler(data);
            }
        }
    }
}
