/*
 * Builds hex grids of a given width and height and checks their path finding. Grid adds a
 * HexagonManager, sets its size, calls Construct and steps once, so there is one child per hex (8
 * × 6 gives 48). The tests then compare paths in string, vector and next-node form, with hexes
 * blocked and without.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The hex grid a space mission builds and its path finding.</summary>
	public class HexGridTests : EngineTest
	{
		static HexagonManager Grid(int width, int height)
		{
			HexagonManager manager = new GameObject("HexGrid").AddComponent<HexagonManager>();
			manager.fieldWidth = width;
			manager.fieldHeight = height;
			manager.Construct();
			Engine.Step();
			return manager;
		}

		[Fact]
		public void PathsGoAroundBlockedHexesAndEndAtTheDestination()
		{
			HexagonManager grid = Grid(8, 6);
			Assert.Equal(48, grid.transform.childCount);
			Hexagon from = grid[0, 0], to = grid[6, 0];

			// With nothing blocked, the path from 0,0 to 6,0 advances 2 in x per step. Blocking
			// 2,0 and 4,0 forces a detour that still starts at 0,0 and ends at 6,0.
			Assert.Equal("0,0:2,0:4,0:6,0", grid.GetPathString(from, to));
			grid[2, 0].blockedForPathing = true;
			grid[4, 0].blockedForPathing = true;
			string path = grid.GetPathString(from, to);
			Assert.StartsWith("0,0:", path);
			Assert.EndsWith(":6,0", path);
			Assert.DoesNotContain(":2,0:", path);
			Vector3[] points = grid.GetVectorPath(from, to);
			Assert.Equal(to.transform.position, points[points.Length - 1]);
			Assert.NotEqual(from, grid.GetPathNextNode(from, to));
		}

		[Fact]
		public void ManySearchesOnOneGridAllFindTheirPath()
		{
			HexagonManager grid = Grid(12, 12);
			// Sixty searches on the same grid check that earlier searches leave no state behind
			// that would break later ones.
			for (int i = 0; i < 60; i++)
				Assert.True(grid.GetVectorPath(grid[0, 0], grid[10, 11]).Length > 1);
		}
	}
}
