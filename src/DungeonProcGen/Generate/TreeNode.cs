using System.Collections.Generic;

namespace DungeonProcGen.Generate
{
	// Node of binary space partition tree
	class TreeNode<T>
	{
		public T leaf;
		public TreeNode<T> left;
		public TreeNode<T> right;

		// Constructor
		public TreeNode (T leaf) {
			this.leaf = leaf;
		}

		// Get leafs of the bottom level
		public List<T> GetLeafs () {
			List<T> leafs = new List<T>();

			if (left == null && right == null) {
				leafs.Add(leaf);
			} else {
				leafs.AddRange(left.GetLeafs());
				leafs.AddRange(right.GetLeafs());
			}

			return leafs;
		}
	}
}
