/*
 * A tree node that pairs one property getter with a list of child nodes; children are appended
 * through AddChild, and HasChildren reports whether the list holds any.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace torneTec.BusNavigator.Monitoring.DataService.Submarine
{
    public class Composite : IComposite
    {
        private readonly IHorizontalPropertyGetter selfGetter;

        private List<IComposite> childs;

        public Composite(IHorizontalPropertyGetter selfGetter)
        {
            this.selfGetter = selfGetter;
            this.childs = new List<IComposite>();
        }

        public void AddChild(IComposite c)
        {
            this.childs.Add(c);
        }

        #region IComposite Members

        public IHorizontalPropertyGetter PropertyGetter
        {
            get { return selfGetter; }
        }

        public IList<IComposite> Children
        {
            get { return childs; }
        }

        public bool HasChildren
        {
            // Children hands out the live list itself, so items that callers add or remove through
            // it also change this result.
            get { return (childs != null && childs.Count() > 0); }
        }

        #endregion
    }
}
