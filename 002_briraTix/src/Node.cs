using System.Collections;
using System.Collections.Specialized;

public class Node
{
    /// <summary>
    /// Eow children map to null rather than to a Node. Root matches the space that Trie gives its
    /// root node.
    /// </summary>
    public const char Eow = '$';
    public const char Root = ' ';

    /// <summary>
    /// The ASCII character this node represents.
    /// </summary>
    public char Letter { get; set; }
    
    /// <summary>
    /// A collection of all children nodes of this node.
    /// </summary>
    public HybridDictionary Children { get; private set; }

    /// <summary>
    /// Constructor.
    /// </summary>
    public Node() { }

    /// <summary>
    /// Constructor.
    /// </summary>
    public Node(char letter)
    {
        Letter = letter;
    }

    /// <summary>
    /// Indexer to allow manipulation of child list.
    /// </summary>
    public Node this[char index]
    {
        // Children exists only after the first AddChild, so the indexer, Keys and ContainsKey need
        // at least one child added.
        get { return (Node)Children[index]; }
    }
    
    public ICollection Keys
    {
        get { return Children.Keys; }
    }
    
    /// <summary>
    /// Checks if a node contains a child node that represents <param name="key"></param>
    /// </summary>
    /// <returns></returns>
    public bool ContainsKey(char key)
    {
        return Children.Contains(key);
    }
    
    /// <summary>
    /// Allows addition of child nodes to this node.
    /// </summary>
    public Node AddChild(char letter)
    {
        if (Children == null)
        {
            // HybridDictionary keeps a small list and switches to a hashtable as the child count
            // grows.
            Children = new HybridDictionary();
        }
        
        // If the letter specified doesn't exist in this node's 
        // list of children, create a new node and add it as a child.
        // Otherwise, return the child node that already exists with
        // the same letter.
        if (!Children.Contains(letter))
        {
            // The end marker is stored as a null value, so AddChild returns null for Eow, both the
            // first time and on repeats.
            var newNode = letter == Eow ?  null : new Node(letter);
            Children.Add(letter, newNode);
            return newNode;
        }
        
        // Existing children are reused, so words with a common prefix share nodes.
        return (Node)Children[letter];
    }
    
    /// <summary>
    /// A string representation of a node.  The letter that the node represents.
    /// </summary>
    public override string ToString()
    {
        return Letter.ToString();
    }
}
