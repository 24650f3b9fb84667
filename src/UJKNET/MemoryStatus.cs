/*
 * Plain data record of memory figures, sent by NetGameData.CoSendMemoryStatus as JSON under the
 * memory kind. Json.NET writes each public field under its own name, so renaming a field changes
 * the logged key.
 */
namespace UJKNET
{
    // Memory report sent to the server log.
    public class MemoryStatus
    {
        public string bootTime;
        public string timing;
        public int SendCount;
        public long AllocatedMemoryForGraphicsDriver;
        public long MonoHeapSize;
        public long MonoUsedSize;
        public long TotalAllocatedMemory;
        public long TotalReservedMemory;
        public long TotalUnusedReservedMemory;
        public long avs_sz_bytes;
        public long avs_total_free_block_size;
        public long avs_free_block_size;
        public long avs_minimize_free_block_size;
        public long avs_alloc_count;
        public long avs_free_count;
        public long avs_max_alloc_size;
    }
}
