/*
 * Extends the collection event with first and second lineups of reward, price and maxRemain lists,
 * plus first_endtime. The inherited reward, price and maxRemain lists are still there alongside
 * them.
 */
using System.Collections.Generic;

namespace UJKNET.UjkXrpcModuleTypes
{
    public class SystemEventData2303sakuramochi : SystemCollectionEventData
    {
        public string first_endtime;
        public List<string> first_reward = new List<string>();
        public List<int> first_price = new List<int>();
        public List<int> first_maxRemain = new List<int>();
        public List<string> second_reward = new List<string>();
        public List<int> second_price = new List<int>();
        public List<int> second_maxRemain = new List<int>();
    }
}
