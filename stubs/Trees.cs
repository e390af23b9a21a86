// Stand-in for the game's trees and their placement, written from the mod's calls: a map of fertile
// tiles, the trees on it, and placement one by one or by dragging.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Mafi.Core.Terrain.Trees;

namespace Mafi.Core.Terrain.Trees {
    public struct TreeId {
        public readonly Tile2iSlim Position;

        public TreeId(Tile2iSlim position) {
            Position = position;
        }
    }

    public class TreesManager {
        /// <summary>
        /// The game's minimum spacing between trees; it counts the tree itself, so 2 keeps the
        /// eight tiles around a tree free.
        /// </summary>
        public const int TREE_SPACING = 2;

        private readonly bool[,] m_fertile;
        private readonly HashSet<TreeId> m_trees = new HashSet<TreeId>();

        /// <summary>
        /// The map is as large as the array; true marks a fertile tile.
        /// </summary>
        public TreesManager(bool[,] fertile) {
            m_fertile = fertile;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsGroundFertileAtPosition(Tile2i position) {
            return isOnMap(position) && m_fertile[position.X, position.Y];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasEnoughSpacingToOtherTrees(Tile2i position, int spacing) {
            return !m_trees.Any(t => Math.Max(Math.Abs(t.Position.X - position.X),
                Math.Abs(t.Position.Y - position.Y)) < spacing);
        }

        public bool HasTree(TreeId id) {
            return m_trees.Contains(id);
        }

        /// <summary>
        /// Plants a tree as a player does; when the tile is refused, says why.
        /// </summary>
        public bool TryAddTree(Tile2i position, out string error) {
            error = !isOnMap(position) ? "outside the map"
                : !IsGroundFertileAtPosition(position) ? "infertile ground"
                : !HasEnoughSpacingToOtherTrees(position, TREE_SPACING) ? "too close to another tree"
                : null;
            if (error == null) m_trees.Add(new TreeId(position.AsSlim));
            return error == null;
        }

        private bool isOnMap(Tile2i p) {
            return p.X >= 0 && p.Y >= 0 && p.X < m_fertile.GetLength(0) && p.Y < m_fertile.GetLength(1);
        }
    }
}

namespace Mafi.Unity.Ui.Controllers.LayoutEntityPlacing {
    public class StaticEntityMassPlacer {
        private readonly TreesManager m_treesManager;

        public StaticEntityMassPlacer(TreesManager treesManager) {
            m_treesManager = treesManager;
        }

        /// <summary>
        /// A player's drag from one tile to another: trees go along it every step tiles, each
        /// placed as one by one. Returns the tiles planted.
        /// </summary>
        public List<Tile2i> Drag(Tile2i from, Tile2i to) {
            var helper = new DragPlacementHelper();
            helper.startDrag(TreesManager.TREE_SPACING);
            int dx = to.X - from.X, dy = to.Y - from.Y;
            int length = Math.Max(Math.Abs(dx), Math.Abs(dy));
            var planted = new List<Tile2i>();
            for (int i = 0; i <= length; i += helper.Step) {
                var tile = length == 0 ? from : new Tile2i(from.X + dx * i / length, from.Y + dy * i / length);
                if (m_treesManager.TryAddTree(tile, out _)) planted.Add(tile);
            }
            return planted;
        }

        private sealed class DragPlacementHelper {
            private int m_minSpacingOffset;
            private int m_spacingOffset;

            public int Step { get { return Math.Max(m_minSpacingOffset, m_spacingOffset) + 1; } }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void startDrag(int treeSpacing) {
                m_minSpacingOffset = treeSpacing - 1;
                m_spacingOffset = 0;
            }
        }
    }
}
