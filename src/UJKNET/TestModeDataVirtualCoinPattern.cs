/*
 * One virtual coin pattern, kept in TestModeData.VirtualCoin.pattern. All of its fields are plain
 * ints.
 */
namespace UJKNET
{
    public class TestModeDataVirtualCoinPattern
    {
        public int basicRate;
        public int balanceOfCredit;
        public int timeService;
        public int serviceValue;
        public int serviceLimit;
        public int serviceTimeStart;
        public int serviceTimeEnd;
    }
}
