/*
 * Builds a Forest from JSON with a size of 30 and a tileset of 12, initialises it and checks that
 * its noise grid is 30×30, with ids 0–11 of more than three kinds.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ForestTests
    {
        [Fact]
        public void InitBuildsANoiseGridOfTileIdsTheSizeOfTheForest()
        {
            Forest forest = JsonUtility.FromJson<Forest>("{\"Size\":30,\"tileset_size\":12}");
            forest.SetDefault();

            forest.Init(0, 0);

            var grid = forest.noiseMap.getGrid();
            Assert.Equal(30, grid.Count);
            Assert.All(grid, row => Assert.Equal(30, row.Count));
            var ids = grid.SelectMany(row => row).ToList();
            Assert.All(ids, id => Assert.InRange(id, 0, 11));
            Assert.True(ids.Distinct().Count() > 3);
        }
    }
}
