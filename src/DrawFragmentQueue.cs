using System.Collections.Generic;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;

/// <summary>
/// Represents the queue of the fragments.
/// </summary>
internal sealed class DrawFragmentQueue
{
    #region Fields
    
    /// <summary>
    /// The list of the fragments.
    /// </summary>
    private readonly List<ElementDrawFragmentDirect2D1> list = new List<ElementDrawFragmentDirect2D1>();
    
    #endregion
    #region Properties

    /// <summary>
    /// Gets the count.
    /// </summary>
    public int Count
    {
        get
        {
            return this.list.Count;
        }
    }
    
    #endregion
    #region Methods
    
    /// <summary>
    /// Return all managed fragments and clear.
    /// </summary>
    /// <returns> The fragments. </returns>
    public ElementDrawFragmentDirect2D1[] TakeFragments()
    {
        // Copies before clearing so the caller owns the returned fragments and the queue starts
        // empty; on an empty queue an empty array comes back.
        var array = this.list.ToArray();
        this.list.Clear();
        
        return array;
    }
    
    /// <summary>
    /// Add a fragment.
    /// </summary>
    /// <param name="fragment"> The fragment. </param>
    public void Enqueue(ElementDrawFragmentDirect2D1 fragment)
    {
        // Only fragments whose KeepResources call returns true are queued; any other fragment is
        // dropped here and never returned by TakeFragments.
        if (!fragment.KeepResources())
        {
            return;
        }
        
        this.list.Add(fragment);
    }
    
    #endregion
}
