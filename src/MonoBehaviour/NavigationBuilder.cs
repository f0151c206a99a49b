using UnityEngine;

//! walkable grid of the level: 1-unit cells centred on the origin,
//! cell (x, y) <-> world (x - FieldWidth/2, 0, y - FieldHeight/2); a cell collides when a wall is within CheckRadius.
public class NavigationBuilder : MonoSingleton<NavigationBuilder>
{
    [SerializeField]
    protected int fieldWidth = 32;
    [SerializeField]
    protected int fieldHeight = 32;
    [SerializeField]
    protected LayerMask WallLayers;
    [SerializeField]
    protected float CheckRadius = 0.45f;

    protected bool[,] collideGrid;

    public int FieldWidth { get { return fieldWidth; } }
    public int FieldHeight { get { return fieldHeight; } }

    // built on first use, once the level's walls stand
    public bool[,] CollideGrid
    {
        get
        {
            if (null == collideGrid)
            {
                BuildGrid();
            }
            return collideGrid;
        }
    }

    public void BuildGrid()
    {
        collideGrid = new bool[fieldWidth, fieldHeight];
        for (int y = 0; y < fieldHeight; ++y)
        {
            for (int x = 0; x < fieldWidth; ++x)
            {
                collideGrid[x, y] = Physics.CheckSphere(CellToWorld(x, y), CheckRadius, WallLayers);
            }
        }
    }

    public bool IsSquaredEmpty(int x, int y)
    {
        bool[,] aGrid = CollideGrid;
        return (0 <= x && x < fieldWidth && 0 <= y && y < fieldHeight) && !aGrid[x, y];
    }

    public Vector3 CellToWorld(int x, int y)
    {
        return new Vector3(x - fieldWidth / 2, 0.0f, y - fieldHeight / 2);
    }

    public void WorldToCell(Vector3 pos, out int x, out int y)
    {
        x = Mathf.RoundToInt(pos.x) + fieldWidth / 2;
        y = Mathf.RoundToInt(pos.z) + fieldHeight / 2;
    }
}
