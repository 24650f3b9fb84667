/*
 * Turns each report into a coroutine that yields once, then serializes the object with Json.NET
 * and hands it to XrpcServer.Log under a fixed kind string.
 */
using System.Collections;
using GameServer;
using Newtonsoft.Json;

namespace UJKNET
{
    public class NetGameData
    {
        IEnumerator CoSend(string kind, object data)
        {
            // The body is an iterator, so nothing is sent until a caller starts enumerating the
            // returned IEnumerator.
            yield return null;
            XrpcServer.Log(kind, JsonConvert.SerializeObject(data));
        }

        public IEnumerator CoSendTestModeValue(TestModeData data) => CoSend("testmode", data);
        /// <summary>
        /// The anonymous object produces the JSON keys refId and data.
        /// </summary>
        public IEnumerator CoSendPlayLog(string refId, LocaPlayLogData data) => CoSend("playlog", new { refId, data });
        public IEnumerator CoSendMemoryStatus(MemoryStatus data) => CoSend("memory", data);
        public IEnumerator CoSendOneGameIOCount(OneGameIOCount data) => CoSend("iocount", data);

        public IEnumerator CoSaveIncomeData(string refId, int credit, int icPoint, int paseli, int auxBit, int continueCount, int coin2credit, int up2credit)
        {
            return CoSend("income", new { refId, credit, icPoint, paseli, auxBit, continueCount, coin2credit, up2credit });
        }
    }
}
