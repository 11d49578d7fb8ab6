/*
 * Ordered callback lists without duplicates, for zero to three arguments. Each class keeps its
 * callbacks in a linked list, which sets the calling order. It also keeps a dictionary from each
 * callback to its list node, so Add, Remove and the duplicate check need no scan. Call walks the
 * list from front to back, so callbacks run in the order they were first added.
 */
using System;
using System.Collections.Generic;

namespace TMPro
{
	public class FastAction
	{
		/// <summary>
		/// Calling order; every node here has exactly one dictionary entry that points at it.
		/// </summary>
		private LinkedList<Action> delegates = new LinkedList<Action>();
		
		private Dictionary<Action, LinkedListNode<Action>> lookup = new Dictionary<Action, LinkedListNode<Action>>();   
		
		public void Add(Action rhs)
		{   
			// Duplicates are found by delegate equality, so adding the same method on the same
			// target twice keeps one entry at its first position.
			if (lookup.ContainsKey(rhs))
				return;
			
			lookup[rhs] = delegates.AddLast(rhs);
		}
		
		public void Remove(Action rhs)
		{
			LinkedListNode<Action> node;
			if (lookup.TryGetValue(rhs, out node)) 
			{
				// Both structures are updated together so they stay in step; a callback that was
				// never added is ignored.
				lookup.Remove(rhs);
				delegates.Remove(node);
			}
		}
		
		public void Call()
		{                
			// A callback added during Call is appended at the tail, so it runs in the same pass; one that
			// removes itself lets the pass go on from the node that followed it.
			for (LinkedListNode<Action> current = delegates.First, next; current != null; current = current.List != null ? current.Next : next)
			{        
				next = current.Next;
				current.Value();   
			}
		}
	}
	
	/// <summary>
	/// Same scheme as the class above, with one argument passed unchanged to every callback.
	/// </summary>
	public class FastAction<A>
	{
		private LinkedList<Action<A>> delegates = new LinkedList<Action<A>>();
		
		private Dictionary<Action<A>, LinkedListNode<Action<A>>> lookup = new Dictionary<Action<A>, LinkedListNode<Action<A>>>();  
		
		public void Add(Action<A> rhs)
		{   
			if (lookup.ContainsKey(rhs))
				return;
			
			lookup[rhs] = delegates.AddLast(rhs);
		}
		
		public void Remove(Action<A> rhs)
		{
			LinkedListNode<Action<A>> node;
			if (lookup.TryGetValue(rhs, out node)) 
			{
				lookup.Remove(rhs);
				delegates.Remove(node);
			}
		}
		
		public void Call(A a)
		{                
			for (LinkedListNode<Action<A>> current = delegates.First, next; current != null; current = current.List != null ? current.Next : next)
			{        
				next = current.Next;
				current.Value(a);   
			}
		}
	}
	
	/// <summary>
	/// Two-argument form of the same list, with both arguments passed to each callback in order.
	/// </summary>
	public class FastAction<A,B>
	{
		private LinkedList<Action<A, B>> delegates = new LinkedList<Action<A, B>>();
		
		private Dictionary<Action<A, B>, LinkedListNode<Action<A, B>>> lookup = new Dictionary<Action<A, B>, LinkedListNode<Action<A, B>>>();   
		
		public void Add(Action<A, B> rhs)
		{   
			if (lookup.ContainsKey(rhs))
				return;
			
			lookup[rhs] = delegates.AddLast(rhs);
		}
		
		public void Remove(Action<A, B> rhs)
		{
			LinkedListNode<Action<A, B>> node;
			if (lookup.TryGetValue(rhs, out node)) 
			{
				lookup.Remove(rhs);
				delegates.Remove(node);
			}
		}
		
		public void Call(A a, B b)
		{                
			for (LinkedListNode<Action<A, B>> current = delegates.First, next; current != null; current = current.List != null ? current.Next : next)
			{        
				next = current.Next;
				current.Value(a, b);   
			}
		}
	}

	public class FastAction<A,B,C>
	{
		private LinkedList<Action<A, B, C>> delegates = new LinkedList<Action<A, B, C>>();
		
		private Dictionary<Action<A, B, C>, LinkedListNode<Action<A, B, C>>> lookup = new Dictionary<Action<A, B, C>, LinkedListNode<Action<A, B, C>>>();  
		
		public void Add(Action<A, B, C> rhs)
		{   
			if (lookup.ContainsKey(rhs))
				return;
			
			lookup[rhs] = delegates.AddLast(rhs);
		}
		
		public void Remove(Action<A, B, C> rhs)
		{
			LinkedListNode<Action<A, B, C>> node;
			if (lookup.TryGetValue(rhs, out node)) 
			{
				lookup.Remove(rhs);
				delegates.Remove(node);
			}
		}
		
		public void Call(A a, B b, C c)
		{                
			for (LinkedListNode<Action<A, B, C>> current = delegates.First, next; current != null; current = current.List != null ? current.Next : next)
			{        
				next = current.Next;
				current.Value(a, b, c);   
			}
		}
	}
}
