/*
 * Descending-order comparers over integer row indices; each returns its ascending counterpart
 * through Inverse and dispatches itself to a visitor through Accept. One orders the indices
 * themselves in reverse, the other looks up an array of values per index and compares those in
 * reverse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.BusNavigator.Monitoring.DataService.Comparers;

namespace torneTec.BusNavigator.Monitoring.DataService.Comparers
{
  public class InverseNaturalIndirectComparer : IIndirectComparer, IComparer<int>
  {
    #region IComparer<int> Members

    /// <summary>
    /// Reverse numeric order, e.g. Compare(3,7) is 4, so 7 sorts before 3.
    /// </summary>
    public int Compare(int x, int y)
    {
      return y - x;
    }

    #endregion

    #region IIndirectComparer Members

    /// <summary>
    /// Assigned data is ignored, since the order depends only on the indices.
    /// </summary>
    public object Data { set { } }

    public IComparer<int> Inverse
    {
      get { return new NaturalIndirectComparer(); }
    }

    public void Accept(IIndirectComparerVisitor visitor)
    {
      visitor.Visit(this);
    }

    #endregion

  }

  public class InverseArrayComparableIndirectComparer<T> : IIndirectComparer, IComparer<int>
     where T : IComparable
  {
    /// <summary>
    /// Per-row value arrays addressed by the indices being compared; they must be set through Data
    /// or Initialize before Compare is called.
    /// </summary>
    private T[][] index;

    #region IIndirectComparer<T> Members

    public void Initialize(T[][] index)
    {
      this.index = index;
    }

    #endregion

    #region IComparer<int> Members

    /// <summary>
    /// Null rows sort ahead of defined rows. Defined rows compare element by element with the
    /// operands swapped, so [1,5] comes before [1,2]; with an equal shared prefix the longer array
    /// comes first, and full ties fall back to descending index so distinct rows never compare
    /// equal.
    /// </summary>
    public int Compare(int x, int y)
    {
      T[] i1 = index[x];
      T[] i2 = index[y];

      if (i1 == null)
      {
        if (i2 == null) return 0;  //2x no signal response
        else return (-1);           //1x no signal response in this case the no signal response signal is the greatest
      }
      else
      {
        if (i2 == null) return 1;   //1x no signal response, no signal response is greatest
        else  //both defined
        {
          int length = Math.Min(i1.Length, i2.Length);

          for (int i = 0; i < length; i++)
          {
            int c = i2[i].CompareTo(i1[i]);

            if (c != 0) return c;
          }

          int ldiff = i2.Length - i1.Length;

          if (ldiff != 0) return ldiff;

          return y - x;
        }
      }
    }

    #endregion

    #region IIndirectComparer Members

    public object Data
    {
      set { this.index = (T[][])value; }
    }

    public IComparer<int> Inverse
    {
      // The ascending counterpart is handed the same index arrays.
      get { 
        var c = new ArrayComparableIndirectComparer<T>(); 
        
        c.Data =  this.index;

        return c;
      }
    }

    public void Accept(IIndirectComparerVisitor visitor)
    {
      visitor.Visit<T>(this);
    }

    #endregion

  }
}
