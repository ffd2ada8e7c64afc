/*
 * Base for bindable model objects. It raises PropertyChanged and PropertyChanging for derived
 * setters and keeps each subscriber list in a private delegate field. Subscribing and
 * unsubscribing use a compare-and-swap retry loop, so concurrent add and remove calls cannot lose
 * a handler. Raising reads the field once into a local variable, so a handler removed mid-call
 * cannot cause a null invocation. Derived classes that need old-value tracking, as JGroup does for
 * LINQ to SQL, call RaisePropertyChanging before writing and RaisePropertyChanged after.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Threading;

namespace TalbeVo.Model
{
    // 使类型可序列化以传输进出 XML Web 服务
    [DataContract]
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        private PropertyChangedEventHandler propertyChanged;

        ///<summary>
        /// 在属性值发生更改时发生。
        ///</summary>
        ///<filterpriority>1</filterpriority>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Trace: the field holds A, and Combine(A, B) is stored only if the field still holds
            // A. If another thread stored C in the meantime, CompareExchange returns C, which
            // differs from the comparand, so the loop retries with Combine(C, B).
            add
            {
                var handler = propertyChanged;
                PropertyChangedEventHandler comparand;
                do
                {
                    comparand = handler;
                    handler = Interlocked.CompareExchange(ref propertyChanged,
                        (PropertyChangedEventHandler)Delegate.Combine(comparand, value),
                        comparand);
                }
                while (handler != comparand);
            }
            // Same retry loop as add, but using Delegate.Remove. Removing the last handler leaves
            // the field null.
            remove
            {
                var handler = propertyChanged;
                PropertyChangedEventHandler comparand;
                do
                {
                    comparand = handler;
                    handler = Interlocked.CompareExchange(ref propertyChanged,
                        (PropertyChangedEventHandler)Delegate.Remove(comparand, value),
                        comparand);
                }
                while (handler != comparand);
            }
        }

        private PropertyChangingEventHandler propertyChanging;

        ///<summary>
        /// Occurs when a property value is being changed.
        ///</summary>
        ///<filterpriority>1</filterpriority>
        public event PropertyChangingEventHandler PropertyChanging
        {
            // Mirrors the PropertyChanged accessors for the changing event.
            add
            {
                var handler = propertyChanging;
                PropertyChangingEventHandler comparand;
                do
                {
                    comparand = handler;
                    handler = Interlocked.CompareExchange(ref propertyChanging,
                        (PropertyChangingEventHandler)Delegate.Combine(comparand, value),
                        comparand);
                }
                while (handler != comparand);
            }
            remove
            {
                var handler = propertyChanging;
                PropertyChangingEventHandler comparand;
                do
                {
                    comparand = handler;
                    handler = Interlocked.CompareExchange(ref propertyChanging,
                        (PropertyChangingEventHandler)Delegate.Remove(comparand, value),
                        comparand);
                }
                while (handler != comparand);
            }
        }

        /// <summary>
        /// Gives derived classes the current PropertyChanged delegate, or null when nobody has
        /// subscribed.
        /// </summary>
        protected PropertyChangedEventHandler PropertyChangedHandler
        {
            get { return propertyChanged; }
        }
        ///<summary>
        /// Warns the developer if this object does not have 
        /// a public property with the specified name. This 
        /// method does not exist in a Release build.
        ///</summary>
        [DebuggerStepThrough]
        [Conditional("DEBUG")]
        public void VerifyPropertyName(string propertyName)
        {
            // Verify that the property name matches a real,  
            // public, instance property on this object. 
            Type type = GetType();

            // Looks up a public property by name. If none is found, it throws ArgumentException
            // with the name as the parameter name.
            if (type.GetProperty(propertyName) == null)
            {
                throw new ArgumentException("Property not found", propertyName);
            }
        }

        ///<summary>
        /// 激发PropertyChanged事件。
        ///</summary>
        ///<param name="propertyName">更改属性的名称。</param>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // The local copy guards against another thread removing the last handler between the
            // null check and the call.
            var handler = propertyChanged;
            if (handler != null)
            {
              
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
         }
        protected virtual void RaisePropertyChanging(string propertyName)
        {
            var handler = propertyChanging;
            if (handler != null)
            {
                handler(this, new PropertyChangingEventArgs(propertyName));
            }
        }          
       
        ///<summary>
        /// 触发PropertyChange事件（使用LINQ表达式代替属性的字符串名称）
        ///</summary>
        ///<param name="propertyExpression">确定属性表达式。</param>
        protected virtual void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            // A null expression is ignored, and the expression is only inspected when someone has
            // subscribed.
            if (propertyExpression == null)
                return;

            var handler = propertyChanged;
            if (handler != null)
            {
                // Expects a direct property access on a captured object, as in () => Name. The
                // sender passed to handlers is that captured object, which there is this.
                var memberExpression = propertyExpression.Body as MemberExpression;
                var constantExpression = memberExpression.Expression as ConstantExpression;
                handler(constantExpression.Value, new PropertyChangedEventArgs(memberExpression.Member.Name));
            }
        }
    }
}
