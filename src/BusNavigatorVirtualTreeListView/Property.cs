/*
 * Wraps a getter so that each read through Value, the implicit conversion or ToString calls the
 * function again instead of keeping a stored value.
 */
using System;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView
{
  public struct Property<T>
  {
    Func<T> functor;

    public Property(Func<T> functor){
      this.functor = functor;
    }

    public T Value { get { return functor(); } }

    public static implicit operator T(Property<T> p) { return p.functor(); }

    public override string ToString()
    {
      return functor().ToString();
    }
  }
}
