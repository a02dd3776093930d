/*
 * Compares two TreeNode objects by their Text, negating String.Compare so that nodes sort in
 * descending text order.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;

namespace ueScriptProfiler
{
    public class NodeTextDescendingComparer : IComparer
    {
        public int Compare(object A, object B)
        {
            TreeNode ATree = (TreeNode)A;
            TreeNode BTree = (TreeNode)B;

            // Negation reverses the order, so "b" against "a" returns -1 and puts "b" first.
            return -String.Compare(ATree.Text, BTree.Text);
        }
    }
}
