/*
 * Splits integers into a requested number of contiguous chunks, one enumerator per chunk, for a
 * parallel consumer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Partitions
{
    public class MyChunkPartitioner : Partitioner<int>
    {
        public IEnumerable<int> Items { get; private set; }
        public MyChunkPartitioner(IEnumerable<int> items)
        {
            Items = items;
        }
        public override IList<IEnumerator<int>> GetPartitions(int partitionCount)
        {
            List<IEnumerator<int>> partitions = new List<IEnumerator<int>>();
            // Integer division: 1000 items over 3 partitions gives 333 per chunk.
            var chunkSize = Items.Count() / partitionCount;
            for (int i = 0; i < partitionCount; i++)
                partitions.Add(Items.Skip(i * chunkSize).Take(i == partitionCount - 1 ? int.MaxValue : chunkSize).GetEnumerator());
            return partitions;
        }
    }
}
