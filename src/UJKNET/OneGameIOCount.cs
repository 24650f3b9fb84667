/*
 * Per-game input operation counts plus a game start time string, sent as JSON by
 * NetGameData.CoSendOneGameIOCount.
 */
namespace UJKNET
{
    public class OneGameIOCount
    {
        public string gameStartTime;
        public int AnalogStickOp_U;
        public int AnalogStickOp_D;
        public int AnalogStickOp_L;
        public int AnalogStickOp_R;
        public int JoyStickButtonOp;
        public int TrackballOp_X;
        public int TrackballOp_Y;
        public int TrackballMv_X;
        public int TrackballMv_Y;
    }
}
