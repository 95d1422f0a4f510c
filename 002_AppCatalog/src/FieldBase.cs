/*
 * Base for a field bound to a view. Attach records the view and binds the view back to this field,
 * Context reads the view's current value, and NotifyAll calls every registered change handler in
 * the order it was added. Definition, IsValid and ResolveText are left to subclasses.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace App.Catalog
{
    internal abstract class FieldBase
    {
        protected FieldBase()
        {
        }

        private IBindableView holder;

        public virtual void Attach(IBindableView view) {
            this.holder = view;
            view.Bind(this);
        }

        public IBindableView Holder
        {
            get
            {
                return this.holder;
            }
        }

        public abstract FieldRecord Definition
        {
            get;
        }

        private System.Collections.Generic.List<FieldBase.ChangeHandler> handlers = new System.Collections.Generic.List<FieldBase.ChangeHandler>();

        /// <summary>
        /// Requires an attached view that is an IReadableNode. With no view, or with a view of
        /// another kind, it throws ApplicationException, using a different message for each case.
        /// </summary>
        internal object Context
        {
            get {
                if (this.holder == null)
                    throw new System.ApplicationException(ResourceStrings.GetString(55138));
                if (this.holder is IReadableNode)
                    return (this.holder as IReadableNode).Value;
                throw new System.ApplicationException(ResourceStrings.GetString(53599));
            }
        }

        public abstract bool IsValid();

        public abstract string ResolveText(string text);

        /// <summary>
        /// Handlers are never removed, and a handler added twice runs twice.
        /// </summary>
        public void NotifyAll() {
            foreach (FieldBase.ChangeHandler handler in this.handlers)
                handler.Invoke();
        }

        public void AddHandler(FieldBase.ChangeHandler handler) {
            this.handlers.Add(handler);
        }

        public delegate void ChangeHandler();
    }
}
