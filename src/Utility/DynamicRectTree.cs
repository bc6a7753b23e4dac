/*
 * Hands out block-aligned sub-rectangles of an atlas area by splitting the nodes of a binary tree.
 * Insert rounds the size up to block_size multiples and alternates cuts. A vertical cut splits a
 * column of the requested width off a free leaf, and a horizontal cut splits that column into a
 * row of the requested height, until a child fits exactly and is reserved and returned. Calling
 * Remove on a returned node frees it and collapses ancestors whose children are all empty. For a
 * 256x256 root, Insert(64, 32) makes a column (0,0,64,256), then a row (0,0,64,32) that is
 * returned.
 */
namespace PriraVio.Utility
{
    public class DynamicRectTree
    {
        public int X { get; private set; }
        public int Y { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }

        /// <summary>
        /// The block size must match with the provided texture grid size.
        /// Other things would have undefined effects.
        /// </summary>
        public int block_size = 32; 
        /// <summary>
        /// child_b stays null when a cut leaves no remainder.
        /// </summary>
        private DynamicRectTree parent;
        private DynamicRectTree child_a, child_b;
        /// <summary>
        /// Set only on nodes returned by Insert. Those are leaves, and InsertVertical and
        /// InsertHorizontal refuse them.
        /// </summary>
        private bool reserved;

        public DynamicRectTree(PriraVio.Image.AtlasRectangle rectangle)
        {
            this.X = rectangle.x;
            this.Y = rectangle.y;
            this.Width = rectangle.Width;
            this.Height = rectangle.Height;
        }

        private DynamicRectTree(int x, int y, int width, int height, DynamicRectTree parent)
        {
            this.parent = parent;
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
        }

        public DynamicRectTree Insert(int width, int height)
        {
            //Look for space
            width = (width + block_size - 1) / block_size * block_size; //Resize to block size
            // With block_size 32, a width of 40 becomes (40 + 31) / 32 * 32 = 64, and 32 stays 32.
            height = (height + block_size - 1) / block_size * block_size;
            return InsertVertical(width, height); //The width must be left side according to preferences
        }

        public void Remove()
        {
            // Intended for a node returned by Insert; the merge walks upward from it.
            reserved = false;
            TryMergeWithParent();
        }


        private DynamicRectTree InsertVertical(int width, int height)
        {
            if (reserved || Width < width || Height < height)
            {
                return null;
            }

            // On first use of a free leaf, the left child is exactly the requested width and full
            // height, and the right child holds any remaining width.
            if (child_a == null)
            {
                child_a = new DynamicRectTree(X, Y, width, Height, this);

                if (Width > width)
                {
                    child_b = new DynamicRectTree(X + width, Y, Width - width, Height, this);
                }

                //Now deside how to contunue
                if (child_a.Height == height)
                {
                    // The column already has the requested width, so a matching height makes it
                    // the allocation.
                    child_a.reserved = true;
                    return child_a;
                }

                // Otherwise the column is cut horizontally into a row of the requested height.
                return child_a.InsertHorizontal(width, height);
            }
            else
            {
                //We have children
                DynamicRectTree subspace = child_a.InsertHorizontal(width, height);

                // The remainder is tried only after the left part fails, so space fills from the
                // left and top first.
                if (subspace == null && child_b != null)
                {
                    subspace = child_b.InsertHorizontal(width, height);
                }
                return subspace;
            }
        }

        private DynamicRectTree InsertHorizontal(int width, int height)
        {
            if (reserved || Width < width || Height < height)
            {
                return null;
            }

            if (child_a == null)
            {
                // Mirror of the vertical cut: a full-width row of the requested height on top,
                // with any remaining height below.
                child_a = new DynamicRectTree(X, Y, Width, height, this);

                if (Height > height)
                {
                    child_b = new DynamicRectTree(X, Y + height, Width, Height - height, this);
                }

                //Now deside how to contunue
                if (child_a.Width == width)
                {
                    child_a.reserved = true;
                    return child_a;
                }

                return child_a.InsertVertical(width, height);
            }
            else
            {
                //We have children
                DynamicRectTree subspace = child_a.InsertVertical(width, height);

                if (subspace == null && child_b != null)
                {
                    subspace = child_b.InsertVertical(width, height);
                }
                return subspace;
            }
        }

        private void TryMergeWithParent()
        {
            // Merging stops at the root.
            if (parent == null)
            {
                return;
            }

            //Check if my sibling is empty
            if (parent.child_a == this)
            {
                // When reached from Remove or MergeChildren, this node is an unreserved leaf, so
                // only the sibling needs checking.
                if (parent.child_b == null || parent.child_b.Empty())
                {
                    parent.MergeChildren();
                }
                //no sibling or empty sibling
            }
            else if (parent.child_a.Empty())
            {
                // This node is child_b, so the merge depends on child_a.
                parent.MergeChildren();
            }
        }

        private void MergeChildren()
        {
            // Dropping both children turns the parent back into one free leaf. The check then
            // repeats one level up, so a chain of empty levels collapses.
            child_a = null;
            child_b = null;
            TryMergeWithParent();
        }

        private bool Empty()
        {
            // A reserved node is never empty and an unreserved leaf always is; an inner node is
            // empty only when all its descendants are.
            if (reserved)
            {
                return false;
            }

            if (child_a == null)
            {
                return true;
            }

            return child_a.Empty() && (child_b == null || child_b.Empty());
        }
    }
}
