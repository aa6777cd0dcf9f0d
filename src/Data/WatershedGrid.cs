using System;
using System.Collections.Generic;

// ReSharper disable InconsistentNaming
// ReSharper disable RedundantNameQualifier

namespace TELSAZO.Grade.Data;

/// <summary>
/// D8 flow directions and accumulation over a W by H elevation grid indexed [x, y].
/// </summary>
public sealed class WatershedGrid
{
	public readonly int W, H;
	public readonly float Cell; // cell size (m)
	public readonly float[,] Z; // elevations
	public readonly byte[,] Dir; // 255=no downhill
	public readonly float[,] Acc; // contributing cells

	// (dx, dy) offsets for the 8 neighbours
	private static readonly int[]  DX   = { 1, 1, 0, -1, -1, -1, 0, 1 }; // columns
	private static readonly int[]  DY   = { 0, 1, 1,  1,  0, -1,-1,-1 }; // rows
	/// <summary>
	/// Diagonal steps are √2 cells long, so their slope is divided by the longer distance.
	/// </summary>
	private static readonly float[] DIST = { 1f, (float)Math.Sqrt(2d), 1f, (float)Math.Sqrt(2d),
											 1f, (float)Math.Sqrt(2d), 1f, (float)Math.Sqrt(2d) };
	public WatershedGrid(int w, int h, float cell)
	{
		W = w;  H = h;  Cell = cell;
	   Z   = new float[W, H];
	   Dir = new  byte[W, H];
	   Acc = new float[W, H];
	}

	public void ComputeD8()
	{
		// --- choose downhill neighbour for every cell -----------------
		for (var y = 0; y < H; y++)
		for (var x = 0; x < W; x++)
		{
			float zc      = Z[x, y];
			float maxSlope = 0f;
			// 255 marks a cell with no strictly lower neighbour, such as a pit or flat.
			byte   best    = 255;         // none

			for (byte k = 0; k < 8; k++)
			{
				int nx = x + DX[k], ny = y + DY[k];
				// The uint cast rejects negatives and values at or above the bound in one test.
				if ((uint)nx >= W || (uint)ny >= H) continue;

				float slope = (zc - Z[nx, ny]) / (DIST[k] * Cell);
				// The strict > keeps the first neighbour on ties and skips flat neighbours.
				if (slope > maxSlope)     { maxSlope = slope; best = k; }
			}
			Dir[x, y] = best;
		}

		// --- accumulate contributions going downhill ------------------
		// counts start again from zero on every run
		Array.Clear(Acc);
		// process cells from high → low so pushes always downstream
		var order = new List<(int x,int y)>(W * H);
		for (var y = 0; y < H; y++)
		for (var x = 0; x < W; x++)
			order.Add((x, y));

		// Sorts highest first, so every upstream cell adds into a cell before that cell passes its
		// total on. This works because a flow direction always points strictly downhill.
		order.Sort((a, b) => Z[b.x, b.y].CompareTo(Z[a.x, a.y]));

		foreach (var (x, y) in order)
		{
			// Each cell counts itself. Example: a cell fed by two single cells ends with 3.
			float val = Acc[x, y] + 1f;
			Acc[x, y] = val;

			byte d = Dir[x, y];
			if (d == 255) continue;              // local outlet (sink)

			int nx = x + DX[d], ny = y + DY[d];
			if ((uint)nx < W && (uint)ny < H)
				Acc[nx, ny] += val;
		}
	}

	/// <summary>
	/// Central-difference gradient magnitude, then its square root; border cells are left at 0.
	/// </summary>
	public float[,] ComputeSpeed()
	{
		var spd = new float[W, H];

		// centre-difference gradients; edge cells stay zero
		for (var y = 1; y < H - 1; y++)
		for (var x = 1; x < W - 1; x++)
		{
			float gradX = (Z[x + 1, y]     - Z[x - 1, y])     / (2 * Cell);
			float gradY = (Z[x,     y + 1] - Z[x,     y - 1]) / (2 * Cell);

			float slope = (float)Math.Sqrt(gradX * gradX + gradY * gradY);   // |∇Z|

			// speed = slope ^ 0.5
			spd[x, y] = (float)Math.Sqrt(Math.Max(slope, 0f));
		}

		return spd;
	}
}
