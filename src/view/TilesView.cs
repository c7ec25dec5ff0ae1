/*
 * Shared part of LanesView and WallsView: keeps the module tile rows (each applies from its
 * position up to the next row) and, every frame, places pooled sprites for the cells the camera
 * can see, one per floor, at the floor body's height.
 */
using System.Collections.Generic;
using UnityEngine;
using logic;
using logic.level;

namespace view
{
    public abstract class TilesView : View
    {
        /// <summary>
        /// A run of stage units [begin, end) sharing one tile set per floor.
        /// </summary>
        private class Row
        {
            public uint begin;
            public uint end;
            /// <summary>
            /// Indexed by floor; index 0 is never read, since drawing starts at floor 1.
            /// </summary>
            public StageConfig.TileImages[] images;
        }

        protected Platform _platform;
        private string _folder;
        private uint _unitsPerCell;
        /// <summary>
        /// Cell width is Common.laneUnitWidth times _unitsPerCell.
        /// </summary>
        private float _cellWidth;
        private Transform _root;
        private List<Row> _rows = new List<Row>();
        /// <summary>
        /// Pool of tile renderers reused from frame to frame; those not used in a frame are
        /// switched off.
        /// </summary>
        private List<SpriteRenderer> _tiles = new List<SpriteRenderer>();

        protected TilesView(ViewParent parent, object logic, string rootName, string folder, uint unitsPerCell)
            : base(parent, logic)
        {
            _platform = (Platform)logic;
            _root = GameObject.Find(rootName).transform;
            _folder = folder;
            _unitsPerCell = unitsPerCell;
            _cellWidth = Common.laneUnitWidth * unitsPerCell;
        }

        public void initImages(int count)
        {
            // Starts a new, empty row list with room for count rows.
            _rows = new List<Row>(count);
        }

        public void addImages(uint stageBegin, uint length, ModuleConfig.Tile[] tiles)
        {
            for (int i = 0; i < tiles.Length; i++)
            {
                var row = new Row();
                row.begin = stageBegin + tiles[i].pos;
                // Each row ends where the next begins, and the last ends at the module's length.
                // stageBegin 100, length 50 and tiles at 0 and 20 give [100, 120) and [120, 150).
                row.end = stageBegin + (i + 1 < tiles.Length ? tiles[i + 1].pos : length);
                row.images = tiles[i].tileImages;
                _rows.Add(row);
            }
        }

        // The floor's body (lane or wall), and the file shown on a cell of it (null for none).
        protected abstract phys.Body getFloorBody(int floor);
        protected abstract string pickFile(int floor, uint cell, StageConfig.TileImages images);

        public override void viewUpdate(float dt)
        {
            Vector2 camera = _platform.Camera.Rect.position;
            // One extra cell is drawn on each side. Cell width 2, camera x 10 and camera width 8
            // give first floor(5) - 1 = 4 and last ceil(9) + 1 = 10.
            int first = Mathf.Max(0, Mathf.FloorToInt(camera.x / _cellWidth) - 1);
            int last = Mathf.CeilToInt((camera.x + Common.cameraWidth) / _cellWidth) + 1;
            int used = 0;
            int r = 0;
            for (int cell = first; cell <= last; cell++)
            {
                uint unit = (uint)cell * _unitsPerCell;
                while (r < _rows.Count && _rows[r].end <= unit) r++;
                // Past the last row, no later cell has tiles either.
                if (r == _rows.Count) break;
                Row row = _rows[r];
                // A cell before this row's begin lies in a gap between rows and shows nothing.
                if (row.begin > unit) continue;
                for (int floor = 1; floor < row.images.Length; floor++)
                {
                    if (row.images[floor] == null) continue;
                    string file = pickFile(floor, (uint)cell, row.images[floor]);
                    if (file == null) continue;
                    Sprite sprite = SpritesPool.loadSprite(_folder + file);
                    if (sprite == null) continue;
                    Vector3 floorPos = getFloorBody(floor).Transform.position;
                    SpriteRenderer tile = getTile(used++);
                    tile.sprite = sprite;
                    // x is the cell's centre minus the camera's x; y is the floor body's height
                    // minus the camera's y; z is kept from the floor body.
                    tile.transform.position = new Vector3((cell + 0.5f) * _cellWidth - camera.x, floorPos.y - camera.y, floorPos.z);
                }
            }
            // Tiles left over from a busier frame are hidden, not destroyed.
            for (int i = used; i < _tiles.Count; i++)
            {
                _tiles[i].gameObject.SetActive(false);
            }
        }

        public override void releaseGameObjects()
        {
            foreach (SpriteRenderer tile in _tiles)
            {
                // Tile objects are destroyed, not only hidden, and the rows are dropped with them.
                Object.Destroy(tile.gameObject);
            }
            _tiles.Clear();
            _rows.Clear();
        }

        private SpriteRenderer getTile(int index)
        {
            // Indices are requested in order from 0, so the pool grows by one exactly when the
            // index reaches its size.
            if (index == _tiles.Count)
            {
                var tileObject = new GameObject("Tile");
                tileObject.transform.SetParent(_root, false);
                _tiles.Add(tileObject.AddComponent<SpriteRenderer>());
            }
            SpriteRenderer tile = _tiles[index];
            tile.gameObject.SetActive(true);
            return tile;
        }
    }
}
