using System.Collections.Generic;
using System;
using System.Linq;
/// <summary>
/// Words are stored lowercased, each ending in a Node.Eow child that maps to null.
/// </summary>
public class Trie
{
    /// <summary>
    /// Root of the trie.
    /// </summary>
    public Node RootNode { get; private set; }
            
    /// <summary>
    /// Constructor.
    /// </summary>
    public Trie()
    {
        RootNode = new Node { Letter = ' ' };
    }

    /// <summary>
    /// Adds the specified word to the trie, one letter at a time.  
    /// </summary>
    public void Add(string word)
    {
        // The end marker lets "car" and "cart" coexist; words should not contain Node.Eow
        // themselves.
        word = word.ToLower() + Node.Eow;
        var node = RootNode;
            
        foreach (var letter in word)
        {
            node = node.AddChild(letter);
        }
    }
    
    /// <summary>
    /// Returns up to limit words from trie that begin with the chars specified in prefix.
    /// </summary>
    public List<string> Match(string prefix, int? maxMatches)
    {
        prefix = prefix.ToLower();
                        
        var rtn = new HashSet<string>();
        _MatchRecursive(RootNode, rtn, "", prefix, maxMatches);
        return rtn.ToList();
    }
    
    static void _MatchRecursive(Node node, HashSet<string> rtn, string letters, string prefix, 
                                int? maxMatches)
    {
        // Stops once maxMatches words are collected; null means no limit.
        if (maxMatches != null && rtn.Count == maxMatches) 
            return;
            
        // A null node is an end-of-word marker, so letters now holds a complete word.
        if (node == null)
        {                
            if (!rtn.Contains(letters))
            {
                rtn.Add(letters);
            }
                        
            return;
        }
         
        // letters starts with the root's space: after Add("Car"), Match("ca", null) returns "
        // car".
        letters += node.Letter;
        
        // Follows the prefix one character at a time; a missing character ends this branch with no
        // results.
        if (prefix.Length > 0)
        {
            if (node.ContainsKey(prefix[0]))
            {
                _MatchRecursive(node[prefix[0]], rtn, letters, prefix.Remove(0, 1), maxMatches);
            }
            else
            {
                return;
            }
        }
        else
        {
            // Past the prefix, every child branch is walked in HybridDictionary enumeration order.
            foreach (var key in node.Keys)
            {
                _MatchRecursive(node[(char)key], rtn, letters, prefix, maxMatches);
            }
        }        
    }
}
