/*
 * Image node with next and prev links for a doubly linked list.
 */
namespace com.dravevik.general.animation.flan.nodes
{
  public class FlAnImageNode : FlAnAbstractNode
  {
    public FlAnImageNode next;
    public FlAnImageNode prev;
  }
}
