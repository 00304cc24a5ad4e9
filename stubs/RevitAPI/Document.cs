/*
 * Stand-in for Revit's API (RevitAPI.dll), not Revit itself: a document is a small in-memory model
 * of elements held by id. Edits need a started transaction, as in Revit, but a transaction that is
 * not committed is only closed, not undone. Only the members that the add-in, its example and its
 * tests call are here; the public constructors that build a model stand in for loading a project.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Identifies an element inside one document.
    /// </summary>
    public class ElementId : IEquatable<ElementId>
    {
        /// <summary>
        /// Creates an id from its number.
        /// </summary>
        public ElementId(long id)
        {
            Value = id;
        }

        /// <summary>
        /// Gets the id's number.
        /// </summary>
        public long Value { get; }

        public bool Equals(ElementId other) => other != null && other.Value == Value;

        public override bool Equals(object obj) => Equals(obj as ElementId);

        public override int GetHashCode() => Value.GetHashCode();

        public override string ToString() => Value.ToString();
    }

    /// <summary>
    /// A set of elements, handed to external commands.
    /// </summary>
    public class ElementSet
    {
    }

    /// <summary>
    /// A project: its elements by id and the transaction that is open on it.
    /// </summary>
    public class Document
    {
        private readonly Dictionary<ElementId, Element> _elements = new Dictionary<ElementId, Element>();
        private long _nextId = 1;

        /// <summary>
        /// Gets whether a transaction is open, so that the model may be edited.
        /// </summary>
        public bool IsModifiable => OpenTransaction != null;

        internal Transaction OpenTransaction { get; set; }

        internal IEnumerable<Element> Elements => _elements.Values;

        internal ElementId Add(Element element)
        {
            var id = new ElementId(_nextId++);
            _elements.Add(id, element);
            return id;
        }

        internal void RequireTransaction()
        {
            if (!IsModifiable)
                throw new Exceptions.ModificationOutsideTransactionException(
                    "Attempt to modify the model outside of transaction.");
        }

        /// <summary>
        /// Returns the element with the given id, or null when there is none.
        /// </summary>
        public Element GetElement(ElementId id)
        {
            Element element;
            return id != null && _elements.TryGetValue(id, out element) ? element : null;
        }

        /// <summary>
        /// Deletes an element and every element that depends on it: a family takes its types
        /// along, a type its placed instances.
        /// </summary>
        /// <returns>The ids of all deleted elements.</returns>
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            RequireTransaction();
            var element = GetElement(elementId);
            if (element == null)
                throw new Exceptions.ArgumentException("The element " + elementId + " does not exist in the document.");

            var deleted = new List<ElementId> { elementId };
            _elements.Remove(elementId);
            foreach (var dependent in _elements.Values.Where(e => e.DependsOn(element)).ToList())
            {
                if (_elements.ContainsKey(dependent.Id))
                    deleted.AddRange(Delete(dependent.Id));
            }
            return deleted;
        }

        /// <summary>
        /// Brings the model up to date; the in-memory model is always up to date.
        /// </summary>
        public void Regenerate()
        {
            RequireTransaction();
        }
    }

    /// <summary>
    /// The outcome of starting or ending a transaction.
    /// </summary>
    public enum TransactionStatus
    {
        Uninitialized,
        Started,
        RolledBack,
        Committed
    }

    /// <summary>
    /// Opens a document for editing between Start and Commit.
    /// </summary>
    public class Transaction : IDisposable
    {
        private readonly Document _document;
        private FailureHandlingOptions _failureHandlingOptions = new FailureHandlingOptions();

        /// <summary>
        /// Creates a transaction with a name on a document.
        /// </summary>
        public Transaction(Document document, string name)
        {
            _document = document;
            Name = name;
        }

        /// <summary>
        /// Gets the transaction's name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Opens the document for editing; only one transaction may be open at a time.
        /// </summary>
        public TransactionStatus Start()
        {
            if (_document.OpenTransaction != null)
                throw new Exceptions.InvalidOperationException("Another transaction is already open on the document.");
            _document.OpenTransaction = this;
            return TransactionStatus.Started;
        }

        /// <summary>
        /// Ends the transaction and keeps its edits.
        /// </summary>
        public TransactionStatus Commit()
        {
            if (_document.OpenTransaction != this)
                throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            _document.OpenTransaction = null;
            return TransactionStatus.Committed;
        }

        /// <summary>
        /// Gets the options that say how failures of this transaction are handled.
        /// </summary>
        public FailureHandlingOptions GetFailureHandlingOptions() => _failureHandlingOptions;

        /// <summary>
        /// Sets the options that say how failures of this transaction are handled.
        /// </summary>
        public void SetFailureHandlingOptions(FailureHandlingOptions options)
        {
            _failureHandlingOptions = options;
        }

        /// <summary>
        /// Closes a transaction that was started and not committed.
        /// </summary>
        public void Dispose()
        {
            if (_document.OpenTransaction == this)
                _document.OpenTransaction = null;
        }
    }

    /// <summary>
    /// Gathers the document's elements that pass every filter applied.
    /// </summary>
    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> _elements;

        /// <summary>
        /// Starts a collector over all elements of a document.
        /// </summary>
        public FilteredElementCollector(Document document)
        {
            _elements = document.Elements.ToList();
        }

        /// <summary>
        /// Keeps the elements of the given class or of a class derived from it.
        /// </summary>
        public FilteredElementCollector OfClass(Type type)
        {
            _elements = _elements.Where(type.IsInstanceOfType);
            return this;
        }

        /// <summary>
        /// Keeps the element types.
        /// </summary>
        public FilteredElementCollector WhereElementIsElementType()
        {
            _elements = _elements.Where(e => e is ElementType);
            return this;
        }

        public IEnumerator<Element> GetEnumerator() => _elements.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
