/*
 * Finds walking paths on NavigationBuilder's grid. FindBestPath turns both ends into cells, moves
 * a blocked start to a free cell at most two cells away, and runs findCells. findCells is A* over
 * flat cell indices, with a binary min-heap kept in two parallel lists. The resulting cells become
 * world points at the destination's height, and every point the walker can pass in a straight
 * line, as sampled by isLineEmpty, is dropped. The class holds only constant tables, so every call
 * keeps its own state.
 */
using System.Collections.Generic;
using UnityEngine;

//! A* over NavigationBuilder's grid (8 ways, no corner cutting); the path is shortened
//! to the corners seen from each other, begins where the walker stands and ends at the exact destination.
public class NavigationManager : Singleton<NavigationManager>
{
    /// <summary>
    /// DirX and DirY are read in pairs. Indices 0 to 3 are the straight steps and 4 to 7 the
    /// diagonals, which the neighbour loop tells apart by k &gt;= 4.
    /// </summary>
    protected static readonly int[] DirX = { 1, -1, 0, 0, 1, 1, -1, -1 };
    protected static readonly int[] DirY = { 0, 0, 1, -1, 1, -1, 1, -1 };
    protected const float DIAGONAL = 1.4142136f;

    // world points from the start (or the free cell next to it) to the destination, or null when unreachable;
    // AIGoal_Explore takes a path of one point as no way
    public List<Vector3> FindBestPath(Vector3 from, Vector3 to)
    {
        NavigationBuilder aBuilder = MonoSingleton<NavigationBuilder>.Instance;
        // With no grid to search, the walker is sent straight from start to destination.
        if (null == aBuilder || null == aBuilder.CollideGrid)
        {
            return new List<Vector3> { from, to };
        }

        int sx, sy, gx, gy;
        aBuilder.WorldToCell(from, out sx, out sy);
        aBuilder.WorldToCell(to, out gx, out gy);
        // A blocked or out-of-grid destination gives no path, since only the start is moved to a
        // nearby free cell.
        if (!aBuilder.IsSquaredEmpty(gx, gy))
        {
            return null;
        }

        bool startEmpty = aBuilder.IsSquaredEmpty(sx, sy);
        if (!startEmpty && !findNearestEmpty(aBuilder, ref sx, ref sy))
        {
            return null;
        }

        List<int> cells = findCells(aBuilder, sx, sy, gx, gy);
        if (null == cells)
        {
            return null;
        }
        // A free start cell is dropped because from itself is put first at the end. A moved start
        // keeps its free cell, so the path leads onto it.
        if (startEmpty)
        {
            cells.RemoveAt(0);
        }

        int W = aBuilder.FieldWidth;
        List<Vector3> points = new List<Vector3>();
        for (int i = 0, nums = cells.Count; i < nums; ++i)
        {
            // Decodes the flat index: with W 32, index 70 is x = 70 % 32 = 6 and y = 70 / 32 = 2.
            Vector3 aPos = aBuilder.CellToWorld(cells[i] % W, cells[i] / W);
            aPos.y = to.y;
            points.Add(aPos);
        }
        if (0 < points.Count)
        {
            // The last cell centre is replaced by the exact destination.
            points[points.Count - 1] = to;
        }
        else
        {
            // This happens when start and destination share a free cell: its only cell was removed
            // above, so the path is just from, to.
            points.Add(to);
        }

        // keep only the points that the previous kept point cannot see past
        List<Vector3> path = new List<Vector3>();
        // Line tests start from the walker's real position, not its cell centre.
        Vector3 anchor = from;
        int index = 0;
        while (index < points.Count)
        {
            int farthest = index;
            // Greedy shortening: for points A, B, C where C is visible from the anchor, A and B
            // are skipped. Each pass keeps at least one point, so index always advances.
            while (farthest + 1 < points.Count && isLineEmpty(aBuilder, anchor, points[farthest + 1]))
            {
                farthest++;
            }
            path.Add(points[farthest]);
            anchor = points[farthest];
            index = farthest + 1;
        }
        if (startEmpty)
        {
            path.Insert(0, from);
        }
        return path;
    }

    // cells start..goal as y*W+x, or null
    protected List<int> findCells(NavigationBuilder aBuilder, int sx, int sy, int gx, int gy)
    {
        int W = aBuilder.FieldWidth;
        int count = W * aBuilder.FieldHeight;
        int start = sy * W + sx;
        int goal = gy * W + gx;

        // The arrays are indexed by flat cell. float.MaxValue marks a cost not yet reached, and -1
        // marks no parent.
        float[] costs = new float[count];
        int[] parents = new int[count];
        bool[] closed = new bool[count];
        for (int i = 0; i < count; ++i)
        {
            costs[i] = float.MaxValue;
            parents[i] = -1;
        }

        List<int> heap = new List<int>();
        List<float> keys = new List<float>();
        costs[start] = 0.0f;
        // Heap keys are the cost so far plus the heuristic. The start's key is the heuristic
        // alone.
        heapPush(heap, keys, start, heuristic(sx, sy, gx, gy));

        while (0 < heap.Count)
        {
            int curr = heapPop(heap, keys);
            // A cell can be pushed again each time a cheaper cost is found. Older entries for it
            // are skipped here once it is closed.
            if (closed[curr])
            {
                continue;
            }
            // The goal is tested when popped, not when pushed, so its cost and parent chain are
            // final.
            if (curr == goal)
            {
                List<int> cells = new List<int>();
                // Follows the parents back to the start, whose parent is -1, then reverses the
                // list to run start to goal.
                for (int c = goal; c != -1; c = parents[c])
                {
                    cells.Add(c);
                }
                cells.Reverse();
                return cells;
            }
            closed[curr] = true;

            int cx = curr % W;
            int cy = curr / W;
            for (int k = 0; k < 8; ++k)
            {
                int nx = cx + DirX[k];
                int ny = cy + DirY[k];
                if (!aBuilder.IsSquaredEmpty(nx, ny))
                {
                    continue;
                }
                // A diagonal step needs both straight neighbours free, so paths never cut a wall
                // corner. For example, (3,3) to (4,4) needs (4,3) and (3,4) free.
                if (4 <= k && (!aBuilder.IsSquaredEmpty(nx, cy) || !aBuilder.IsSquaredEmpty(cx, ny)))
                {
                    continue;
                }

                int next = ny * W + nx;
                float newCost = costs[curr] + ((4 <= k) ? DIAGONAL : 1.0f);
                if (!closed[next] && newCost < costs[next])
                {
                    costs[next] = newCost;
                    parents[next] = curr;
                    heapPush(heap, keys, next, newCost + heuristic(nx, ny, gx, gy));
                }
            }
        }
        return null;
    }

    protected static float heuristic(int x, int y, int gx, int gy)
    {
        int dx = Mathf.Abs(x - gx);
        int dy = Mathf.Abs(y - gy);
        // Octile distance: dx 3 and dy 1 give 4 + (1.414 - 2) * 1 = 3.414, which is two straight
        // steps plus one diagonal.
        return (dx + dy) + (DIAGONAL - 2.0f) * Mathf.Min(dx, dy);
    }

    protected static bool findNearestEmpty(NavigationBuilder aBuilder, ref int x, ref int y)
    {
        // Scans the squares of radius 1, then 2, row by row from the lowest dy and dx. The first
        // free cell in that order is taken, so (-1, -1) is checked before (0, -1).
        for (int r = 1; r <= 2; ++r)
        {
            for (int dy = -r; dy <= r; ++dy)
            {
                for (int dx = -r; dx <= r; ++dx)
                {
                    if (aBuilder.IsSquaredEmpty(x + dx, y + dy))
                    {
                        x += dx;
                        y += dy;
                        return true;
                    }
                }
            }
        }
        return false;
    }

    protected static bool isLineEmpty(NavigationBuilder aBuilder, Vector3 a, Vector3 b)
    {
        Vector3 delta = b - a;
        delta.y = 0.0f;
        // Samples every 0.25 units along the horizontal length: a length of 1.1 gives ceil(4.4) =
        // 5 steps and 6 samples, both ends included.
        int steps = Mathf.CeilToInt(delta.Size2D() / 0.25f);
        for (int i = 0; i <= steps; ++i)
        {
            // With zero length, steps is 0 and only a is tested, which avoids dividing by zero.
            Vector3 aPos = (0 == steps) ? a : a + delta * ((float)i / steps);
            int x, y;
            aBuilder.WorldToCell(aPos, out x, out y);
            if (!aBuilder.IsSquaredEmpty(x, y))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// heap holds cells and keys their priorities at the same positions, and heapSwap moves both
    /// together. A new entry sifts up while its parent's key is larger.
    /// </summary>
    protected static void heapPush(List<int> heap, List<float> keys, int node, float key)
    {
        heap.Add(node);
        keys.Add(key);
        int i = heap.Count - 1;
        while (0 < i)
        {
            int p = (i - 1) / 2;
            if (keys[p] <= keys[i])
            {
                break;
            }
            heapSwap(heap, keys, i, p);
            i = p;
        }
    }

    /// <summary>
    /// The caller only pops a non-empty heap. The last entry moves to the root and sifts down
    /// toward the smaller child until neither child is smaller.
    /// </summary>
    protected static int heapPop(List<int> heap, List<float> keys)
    {
        int top = heap[0];
        int last = heap.Count - 1;
        heap[0] = heap[last];
        keys[0] = keys[last];
        heap.RemoveAt(last);
        keys.RemoveAt(last);

        int i = 0;
        while (true)
        {
            int l = 2 * i + 1;
            int r = l + 1;
            int m = i;
            if (l < heap.Count && keys[l] < keys[m]) m = l;
            if (r < heap.Count && keys[r] < keys[m]) m = r;
            if (m == i)
            {
                break;
            }
            heapSwap(heap, keys, i, m);
            i = m;
        }
        return top;
    }

    protected static void heapSwap(List<int> heap, List<float> keys, int i, int j)
    {
        int node = heap[i];
        heap[i] = heap[j];
        heap[j] = node;
        float key = keys[i];
        keys[i] = keys[j];
        keys[j] = key;
    }
}
