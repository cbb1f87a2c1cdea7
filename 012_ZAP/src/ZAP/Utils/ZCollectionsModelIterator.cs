namespace ZAP.Utils
{

using System;
using System.Runtime.CompilerServices;

//
// ZCollectionsModelIterator Class
//
public class ZCollectionsModelIterator:
    IZListModelIterator
{

//
// ZCollectionsModelIterator() constructor
//
public ZCollectionsModelIterator(ZCollectionsListModel obj)
{
    //
    // Assign the model and iterator container
    //
    this.model = obj;
    // One sub-iterator per sub-model, kept in the same order as model.List; index picks the one
    // the cursor is in.
    this.iterators = new System.Collections.ArrayList();

    //
    // Bind the change delegate
    //
    this.changeDelegate = new IZListModelIteratorChangedDelegate(this.OnChange);

    //
    // Create the iterators
    //
    foreach (IZListModel sub in this.model.List)
    {
        //
        // Create the sub-iterator
        //
        IZListModelIterator iterator = sub.GetIterator();
        // The position of each sub-iterator here must match its model's position in model.List,
        // because Index sums the counts of the lists before the current one.
        this.iterators.Add(iterator);

        //
        // Bind the event delegate
        //
        iterator.OnIteratorChange += this.changeDelegate;
    }

    //
    // Add ourself to the iterator list
    //
    this.model.AddIterator(this);
}

//
// ZCollectionsModelIterator(ZCollectionsModelIterator) constructor
//
public ZCollectionsModelIterator(ZCollectionsModelIterator iterator)
{
    //
    // Assign the model and iterator container
    //
    this.model = iterator.model;
    // Each sub-iterator is cloned, so the copy starts at the same place but moves on its own.
    this.iterators = new System.Collections.ArrayList();

    //
    // Assign variables
    //
    this.index = iterator.index;

    //
    // Bind the change delegate
    //
    this.changeDelegate = new IZListModelIteratorChangedDelegate(this.OnChange);

    //
    // Create the iterators
    //
    foreach (IZListModelIterator oldsub in iterator.iterators)
    {
        //
        // Create the sub-iterator
        //
        IZListModelIterator newsub = oldsub.Clone();
        this.iterators.Add(newsub);

        //
        // Bind the event delegate
        //
        newsub.OnIteratorChange += this.changeDelegate;
    }

    //
    // Add ourself to the iterator list
    //
    this.model.AddIterator(this);
}

//
// List getter
//
public IZListModel List
{
    get
    {
        //
        // Return the model
        //
        return this.model;
    }
}

//
// Index getter
//
public int Index
{
    get
    {
        //
        // Calculate the flattened index
        //
        int ind = 0;

        // The combined position is the counts of all earlier lists plus the position in the
        // current one. With lists of 3 and 5 items, index 1 and a sub-position of 2, this gives 3
        // + 2 = 5.
        for (int a = 0; a < index; a++)
        {
            //
            // Increment by the count of each preceding sub-model
            //
            ind += (this.iterators[a] as IZListModelIterator).List.Count;
        }

        //
        // Increment by the index of this object
        //
        ind += (this.iterators[index] as IZListModelIterator).Index;

        //
        // Return the flattened index
        //
        return ind;
    }
}

//
// Current getter
//
public object Current
{
    get
    {
        //
        // Return the current object
        //
        IZListModelIterator sub = this.iterators[index] as IZListModelIterator;
        // With no sub-models, the iterators list is empty and the index lookup above throws.
        return sub.Current;
    }
}

//
// Iterator Change event
//
public event IZListModelIteratorChangedDelegate OnIteratorChange
{
    [MethodImpl(MethodImplOptions.Synchronized)]
    add
    {
        //
        // Add the event to the list
        //
        this.del += value;
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    remove
    {
        //
        // Remove the event from the list
        //
        this.del -= value;
    }
}

//
// ~ZCollectionsModelIterator() destructor
//
~ZCollectionsModelIterator()
{
    //
    // Release resources
    //
    this.Dispose(false);
}

//
// OnChange()
//
private void OnChange(IZListModelIterator iterator, int before, int at, int after)
{
    //
    // Invoke the event
    //
    if (this.del != null)
    {
        // The sender is replaced by this cursor. The before, at and after values are passed
        // through unchanged from the sub-iterator.
        this.del(this, before, at, after);
    }
}

//
// Seek()
//
public bool Seek(int offset)
{
    return this.Seek(offset, System.IO.SeekOrigin.Current);
}

//
// Seek()
//
public bool Seek(int offset, System.IO.SeekOrigin origin)
{
    //
    // Declare variables
    //
    bool ret = false;

    if (this.iterators.Count == 0)
    {
        return false;
    }

    // The seek moves one step at a time in the direction of offset's sign until offset reaches
    // zero or a step fails.
    int increment;

    //
    // Set up flags
    //
    if (offset > 0)
    {
        increment = 1;
    }
    else if (offset < 0)
    {
        increment = -1;
    }
    else
    {
        // A zero offset still runs the loop once as a Seek(0) on the current sub-iterator, and its
        // result is returned.
        increment = 0;
    }

    //
    // Get the sub-iterator and seek it to the specified pointer
    //
    IZListModelIterator iterator;

    // Begin and End first place the cursor, and the offset is then applied from that place.
    if (origin == System.IO.SeekOrigin.Begin)
    {
        //
        // Reset
        //
        this.index = 0;
        iterator = this.iterators[index] as IZListModelIterator;
        iterator.Seek(0, System.IO.SeekOrigin.Begin);
    }
    else if (origin == System.IO.SeekOrigin.End)
    {
        //
        // Set the end
        //
        this.index = this.iterators.Count - 1;
        iterator = this.iterators[index] as IZListModelIterator;
        iterator.Seek(-1, System.IO.SeekOrigin.End);
    }
    else
    {
        //
        // Keep the index
        //
        iterator = this.iterators[index] as IZListModelIterator;
    }

    //
    // Do the seek operation
    //
    do
    {
        //
        // Try a seek
        //
        ret = iterator.Seek(increment);

        //
        // Check for end of sub-model
        //
        if (!ret)
        {
            //
            // Check the direction
            //
            if (offset > 0)
            {
                // At the last list there is nowhere to go, so ret stays false and the loop stops.
                while (!ret && this.index < this.iterators.Count - 1)
                {
                    //
                    // Goto the next model and seek to the start
                    //
                    this.index++;
                    iterator = this.iterators[index] as IZListModelIterator;
                    // Landing on the first item of the next list uses up one step. If this seek
                    // fails, the lists after it are tried in turn.
                    ret = iterator.Seek(0, System.IO.SeekOrigin.Begin);
                }
            }
            else if (offset < 0)
            {
                while (!ret && this.index > 0)
                {
                    //
                    // Goto the previous model and seek to the last pointer
                    //
                    this.index--;
                    iterator = this.iterators[index] as IZListModelIterator;
                    // Landing on the last item of the previous list uses up one step, the mirror
                    // of the forward case.
                    ret = iterator.Seek(-1, System.IO.SeekOrigin.End);
                }
            }
        }

        //
        // Check for sucessful seek
        //
        if (ret)
        {
            //
            // Decrement offset
            //
            offset -= increment;
        }
    }
    while (ret && offset != 0);

    //
    // Return if found
    //
    return ret;
}

//
// Seek()
//
public bool Seek(int offset, IZListModelIterator origin)
{
    //
    // Cast the object to an iterator
    //
    ZCollectionsModelIterator iterator = origin as ZCollectionsModelIterator;

    // A cursor of another type gives false without moving. A cursor over a different model throws.
    if (iterator != null)
    {
        //
        // Verify model
        //
        if (this.model == iterator.model)
        {
            //
            // Set the index
            //
            index = iterator.index;
            (iterators[index] as IZListModelIterator).Seek(0, iterator.iterators[index] as IZListModelIterator);

            //
            // Seek
            //
            return this.Seek(offset);
        }

        //
        // Invalid model/iterator mismatch
        //
        throw new System.InvalidOperationException("Model/iterator mismatch.");
    }

    //
    // Otherwise failed
    //
    return false;
}

//
// Clone()
//
public IZListModelIterator Clone()
{
    //
    // Return a clone of this object
    //
    return new ZCollectionsModelIterator(this);
}

//
// Reset()
//
public void Reset()
{
    //
    // Reset to the first sub-iterator
    //
    index = 0;
    // Unlike Seek with Begin, this makes no extra zero step after placing the cursor.
    IZListModelIterator iterator = this.iterators[index] as IZListModelIterator;
    iterator.Seek(0, System.IO.SeekOrigin.Begin);
}

//
// MoveNext()
//
public bool MoveNext()
{
    //
    // Increment the pointer
    //
    return this.Seek(1, System.IO.SeekOrigin.Current);
}

//
// Dispose()
//
public void Dispose()
{
    //
    // Release resources
    //
    this.Dispose(true);
}

//
// Dispose()
//
private void Dispose(bool disposing)
{
    //
    // Check if an object has been disposed
    //
    if (!this.isDisposed)
    {
        //
        // Check if disposing
        //
        if (disposing)
        {
            //
            // Remove each iterator
            //
            foreach (IZListModelIterator sub in this.iterators)
            {
                //
                // Unbind the delegate
                //
                sub.OnIteratorChange -= this.changeDelegate;

                //
                // Dispose of the sub-iterator
                //
                sub.Dispose();
            }

            //
            // Clear the iterators
            //
            this.iterators.Clear();

            //
            // Remove ourself from the iterator list
            //
            this.model.RemoveIterator(this);
        }
    }

    //
    // Mark as disposed
    //
    this.isDisposed = true;
}

//
// Private Data
//
private ZCollectionsListModel model;
private System.Collections.ArrayList iterators;
/// <summary>
/// This is the position in iterators, not the combined position.
/// </summary>
private int index;
/// <summary>
/// The delegate is kept as one instance so Dispose can unbind exactly what the constructors bound.
/// </summary>
private IZListModelIteratorChangedDelegate changeDelegate;
private bool isDisposed = false;
private IZListModelIteratorChangedDelegate del;

}

}
