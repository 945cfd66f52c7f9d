namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// A node of the binary layout tree of a docking site. A node without children is a leaf;
    /// an inner node may have one child or two.
    /// </summary>
    public class BinaryNode<T>
    {
        private T value;
        private BinaryNode<T> left;
        private BinaryNode<T> right;
        private BinaryNode<T> parent;

        public T Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        public BinaryNode<T> Left
        {
            get { return this.left; }
            set
            {
                // Setting a child also sets the child's parent link. The replaced child keeps its
                // old parent link.
                this.left = value;
                if (value != null)
                {
                    value.parent = this;
                }
            }
        }

        public BinaryNode<T> Right
        {
            get { return this.right; }
            set
            {
                this.right = value;
                if (value != null)
                {
                    value.parent = this;
                }
            }
        }

        /// <summary>
        /// This is read-only and changes only through Left and Right.
        /// </summary>
        public BinaryNode<T> Parent
        {
            get { return this.parent; }
        }

        public bool IsLeaf
        {
            get { return this.left == null && this.right == null; }
        }

        /// <summary>
        /// Unlinks the node from its parent.
        /// </summary>
        public void Dettach()
        {
            if (this.parent != null)
            {
                // Removing the left child moves the right child into the left slot, so a one-child
                // node always holds it on the left. For example, with A on the left and B on the
                // right, detaching A leaves Left = B and Right = null.
                if (this.parent.left == this)
                {
                    this.parent.left = this.parent.right;
                    this.parent.right = null;
                }
                else if (this.parent.right == this)
                {
                    this.parent.right = null;
                }
                this.parent = null;
            }
        }
    }
}
