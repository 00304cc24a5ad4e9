/*
 * Stand-in for Revit's API (RevitAPI.dll), not Revit itself: the elements of the in-memory model.
 * Families hold types, types are placed as instances, and any element may carry a category and
 * named parameters. Renames, duplicates and activations need an open transaction, and a name that
 * another family, or another type of the same family, already has is refused as Revit refuses it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// The kind of a category.
    /// </summary>
    public enum CategoryType
    {
        Invalid,
        Model,
        Annotation
    }

    /// <summary>
    /// How a parameter stores its value.
    /// </summary>
    public enum StorageType
    {
        None,
        Integer,
        Double,
        String,
        ElementId
    }

    /// <summary>
    /// A category of elements, such as Doors or Tags.
    /// </summary>
    public class Category
    {
        /// <summary>
        /// Creates a category with a name and a kind.
        /// </summary>
        public Category(string name, CategoryType categoryType)
        {
            Name = name;
            CategoryType = categoryType;
        }

        public string Name { get; }

        public CategoryType CategoryType { get; }
    }

    /// <summary>
    /// The name that a parameter is known by.
    /// </summary>
    public class Definition
    {
        internal Definition(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// A named value on an element. A text parameter answers AsString; any other kind answers
    /// AsValueString with its value as shown to the user.
    /// </summary>
    public class Parameter
    {
        private readonly string _value;

        /// <summary>
        /// Creates a parameter with a name, a storage type and its value as text.
        /// </summary>
        public Parameter(string name, StorageType storageType, string value)
        {
            Definition = new Definition(name);
            StorageType = storageType;
            _value = value;
        }

        public Definition Definition { get; }

        public StorageType StorageType { get; }

        public string AsString() => StorageType == StorageType.String ? _value : null;

        public string AsValueString() => StorageType == StorageType.String || StorageType == StorageType.None ? null : _value;
    }

    /// <summary>
    /// The parameters of one element.
    /// </summary>
    public class ParameterSet : IEnumerable
    {
        private readonly List<Parameter> _parameters = new List<Parameter>();

        /// <summary>
        /// Adds a parameter to the set.
        /// </summary>
        public void Insert(Parameter parameter)
        {
            _parameters.Add(parameter);
        }

        public IEnumerator GetEnumerator() => _parameters.GetEnumerator();
    }

    /// <summary>
    /// Any element of a document.
    /// </summary>
    public class Element
    {
        private string _name;

        /// <summary>
        /// Adds an element with a category, or none, to a document.
        /// </summary>
        public Element(Document document, Category category, string name = "")
        {
            Document = document;
            Category = category;
            _name = name;
            Id = document.Add(this);
        }

        public Document Document { get; }

        public ElementId Id { get; }

        public Category Category { get; }

        public ParameterSet Parameters { get; } = new ParameterSet();

        /// <summary>
        /// Gets or sets the element's name; setting it needs an open transaction.
        /// </summary>
        public string Name
        {
            get => _name;
            set
            {
                Document.RequireTransaction();
                if (NameTaken(value))
                    throw new Exceptions.ArgumentException("The name \"" + value + "\" is already in use.");
                _name = value;
            }
        }

        /// <summary>
        /// Returns the first parameter with the given name, or null.
        /// </summary>
        public Parameter LookupParameter(string name) =>
            Parameters.Cast<Parameter>().FirstOrDefault(p => p.Definition.Name == name);

        internal virtual bool NameTaken(string name) => false;

        internal virtual bool DependsOn(Element element) => false;
    }

    /// <summary>
    /// A loaded family and the category of its elements.
    /// </summary>
    public class Family : Element
    {
        /// <summary>
        /// Loads a family with a name and a category into a document.
        /// </summary>
        public Family(Document document, string name, Category familyCategory)
            : base(document, null, name)
        {
            FamilyCategory = familyCategory;
        }

        public Category FamilyCategory { get; }

        /// <summary>
        /// Returns the ids of the family's types.
        /// </summary>
        public ISet<ElementId> GetFamilySymbolIds() =>
            new HashSet<ElementId>(Document.Elements.OfType<FamilySymbol>().Where(s => s.Family == this).Select(s => s.Id));

        internal override bool NameTaken(string name) =>
            Document.Elements.OfType<Family>().Any(f => f != this && f.Name == name);
    }

    /// <summary>
    /// An element that other elements are instances of.
    /// </summary>
    public class ElementType : Element
    {
        protected ElementType(Document document, Category category, string name)
            : base(document, category, name)
        {
        }
    }

    /// <summary>
    /// A type of a family.
    /// </summary>
    public class FamilySymbol : ElementType
    {
        /// <summary>
        /// Adds a type with a name to a family; it starts inactive.
        /// </summary>
        public FamilySymbol(Family family, string name)
            : base(family.Document, family.FamilyCategory, name)
        {
            Family = family;
        }

        public Family Family { get; }

        public bool IsActive { get; private set; }

        /// <summary>
        /// Makes the type ready to be placed.
        /// </summary>
        public void Activate()
        {
            Document.RequireTransaction();
            IsActive = true;
        }

        /// <summary>
        /// Adds a copy of this type, under a new name, to the same family.
        /// </summary>
        public ElementType Duplicate(string name)
        {
            Document.RequireTransaction();
            if (NameTaken(name))
                throw new Exceptions.ArgumentException("The name \"" + name + "\" is already in use.");
            return new FamilySymbol(Family, name);
        }

        internal override bool NameTaken(string name) =>
            Document.Elements.OfType<FamilySymbol>().Any(s => s != this && s.Family == Family && s.Name == name);

        internal override bool DependsOn(Element element) => element == Family;
    }

    /// <summary>
    /// A placed instance of a family type.
    /// </summary>
    public class FamilyInstance : Element
    {
        /// <summary>
        /// Places an instance of a type in the type's document.
        /// </summary>
        public FamilyInstance(FamilySymbol symbol)
            : base(symbol.Document, symbol.Category, symbol.Name)
        {
            Symbol = symbol;
        }

        public FamilySymbol Symbol { get; }

        internal override bool DependsOn(Element element) => element == Symbol;
    }
}
