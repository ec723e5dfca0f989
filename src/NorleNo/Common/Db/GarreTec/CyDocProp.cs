/*
 * Holds named, described and categorized document properties, each carrying a value, a validator
 * and change events, plus a set that stores them under their lowercased names. Assigning a typed
 * value raises PropertyChanging and then PropertyChanged, but only when the new value differs from
 * the old one. The set subscribes to each property's events when the property is added and
 * re-raises them with CyDocPropEventArgs naming the property. Export turns every property into a
 * descriptor that holds its own clone, for a property grid. Import writes edited descriptor values
 * back through Value, and deserialization fixup re-attaches the handlers.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Drawing.Design;

namespace NorleNo.Common.Db.GarreTec
{
	/// <summary>
	/// Non-generic abstract form with the same metadata fields as CyDocProp&lt;T&gt;. The value,
	/// editor, expression value and type, and cloning are left to subclasses.
	/// </summary>
	[Guid("11B77FF8-15B0-43a8-A9C1-4AE9FA27E6DA")]
	[CyTypeMapper]
	[CySerializable(Version = 1)]
    public abstract class CyDocProp : ICyDocProp
	{
		private string m_description;
		private string m_name;
		private string m_displayName;
		private bool m_readonly;
		private string m_category;
		[CyNonSerializable]
		private CyPropValidator m_validator;

		[CyNonSerializable]
		public event EventHandler PropertyChanged;
		[CyNonSerializable]
		public event EventHandler PropertyChanging;
		[CyNonSerializable]
		public event EventHandler ValidatorChanged;

		public CyPropValidator Validator
		{
			get { return m_validator; }
			// ValidatorChanged is raised on every assignment, even when the same validator is set
			// again. CyDocPropSet reacts to it by removing and re-adding the property.
			set
			{
				m_validator = value;
				OnValidatorChanged(EventArgs.Empty);
			}
		}
		protected virtual void OnValidatorChanged(EventArgs e)
		{
			CyBasic.RaiseEvent(ValidatorChanged, this, e);
		}

		protected virtual void OnPropertyChanged(EventArgs e)
		{
			CyBasic.RaiseEvent(PropertyChanged, this, e);
		}

		protected virtual void OnPropertyChanging(EventArgs e)
		{
			CyBasic.RaiseEvent(PropertyChanging, this, e);
		}

		public abstract UITypeEditor TypeEditor { get; }

        public string Description 
        { 
            get { return m_description; } 
            protected set { m_description = value; }
        }
        public string Name
        {
            get { return m_name; }
            protected set { m_name = value; }
        }
        public string DisplayName
		{
			// Falls back to Name while no display name is set. For example, with Name "Width" and
			// a null display name this returns "Width", and setting null restores the fallback.
			get { return m_displayName ?? m_name; }
			set { m_displayName = value; }
		}
        public bool ReadOnly
        {
            get { return m_readonly; }
            set { m_readonly = value; }
        }
        /// <summary>
        /// Passed as the category when CyDocPropSet builds a grid descriptor for the property.
        /// </summary>
        public string Catagory
        {
            get { return m_category; }
            protected set { m_category = value; }
        }
		public abstract object Value { get; set; }

		/// <summary>
		/// Takes nothing from the archiver, so every field keeps its default in this constructor.
		/// </summary>
		protected CyDocProp(CyArchiver ar)
		{
			ZalroVio.SuppressUnused(ar);
		}

		/// <summary>
		/// No display name is set here, so DisplayName reports the name until one is assigned.
		/// </summary>
		protected CyDocProp(string name, string description, bool readOnly, string category)
		{
			m_name = name;
			m_description = description;
            m_readonly = readOnly;
            m_category = category;
			m_validator = null;
		}

		/// <summary>
		/// Records the source-to-copy pair in the helper after the fields have been copied by the
		/// chained constructor.
		/// </summary>
		protected CyDocProp(CyDocProp src, ICyCloneHelper helper)
			: this(src)
		{
			helper.AddToMap(src, this);
		}

		/// <summary>
		/// Copies only the metadata. The validator and the event subscribers are not carried over,
		/// so the copy starts without them.
		/// </summary>
		protected CyDocProp(CyDocProp src)
		{
            m_description = src.m_description;
            m_name = src.m_name;
            m_displayName = src.m_displayName;
            m_readonly = src.m_readonly;
            m_category = src.m_category;
		}

		public abstract object ExpressionValue { get; }

		public abstract CyExprType GetExpressionType(CyExprTypeMgr mgr);

		public abstract ICyDocProp Clone();
	}

	/// <summary>
	/// Stores a value of type T directly. The IEquatable constraint sits beside the
	/// TypeSpecificValue setter's equality test that suppresses change events when the value is
	/// unchanged.
	/// </summary>
	[Guid("554A2270-B733-4186-AF24-9F61322B9ACF")]
    [CyTypeMapper]
	[CySerializable(Version = 1)]
	public class CyDocProp<T> : ICyDocProp where T : IEquatable<T>
	{
		private string m_description;
		private string m_name;
		private string m_displayName;
		private bool m_readonly;
		private string m_category;
		private T m_value;
		[CyNonSerializable]
		private CyPropValidator m_validator;

		/// <summary>
		/// Replaces the value without raising PropertyChanging or PropertyChanged.
		/// CyStringListDocProp uses it from its copy constructor.
		/// </summary>
		protected void SetValueFromConstructor(T value)
		{
			m_value = value;
		}

		[CyNonSerializable]
		public event EventHandler PropertyChanged;
		[CyNonSerializable]
		public event EventHandler PropertyChanging;
		[CyNonSerializable]
		public event EventHandler ValidatorChanged;

		protected virtual void OnValidatorChanged(EventArgs e)
		{
			CyBasic.RaiseEvent(ValidatorChanged, this, e);
		}

		protected virtual void OnPropertyChanged(EventArgs e)
		{
			CyBasic.RaiseEvent(PropertyChanged, this, e);
		}

		protected virtual void OnPropertyChanging(EventArgs e)
		{
			CyBasic.RaiseEvent(PropertyChanging, this, e);
		}

		public T TypeSpecificValue
		{
			get { return m_value; }
			set
			{
				// The static object.Equals also handles null on either side. Setting 5 over 5
				// raises nothing, while 5 to 6 raises Changing before the store and Changed after
				// it, so handlers see the old value and then the new one.
				if (!Equals(value, m_value))
				{
					OnPropertyChanging(EventArgs.Empty);
					m_value = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		protected CyDocProp(CyArchiver ar)
		{
			ZalroVio.SuppressUnused(ar);
		}

		/// <summary>
		/// The value is copied by assignment, so for a reference-type T the copy and the source
		/// refer to the same object. The validator is not copied.
		/// </summary>
		protected CyDocProp(CyDocProp<T> src)
		{
            m_description = src.m_description;
            m_name = src.m_name;
            m_readonly = src.m_readonly;
            m_category = src.m_category;
            m_displayName = src.m_displayName;
			m_value = src.m_value;
		}

		public CyDocProp(string name, string description, T value, bool readOnly, string category)
		{
			m_description = description;
			m_name = name;
            m_readonly = readOnly;
            m_category = category;
			m_validator = null;
			m_value = value;
		}

		/// <summary>
		/// The chained constructor shares the value, and this then replaces it with whatever the
		/// helper returns for the source value, cast to T.
		/// </summary>
		protected CyDocProp(CyDocProp<T> src, ICyCloneHelper helper)
			: this(src)
		{
			helper.AddToMap(src, this);
            m_value = (T)helper.GetClonedItem(src.m_value);
		}

		/// <summary>
		/// Goes through the helper-aware constructor, so the value passes through GetClonedItem.
		/// </summary>
		[CyClonerV2]
		private CyDocProp<T> Cloner(ICyCloneHelper helper)
		{
			var result = new CyDocProp<T>(this, helper);
			return result;
		}

		public virtual CyPropValidator Validator
		{
			get { return m_validator; }
			set
			{
				m_validator = value;
				OnValidatorChanged(EventArgs.Empty);
			}
		}

		public virtual UITypeEditor TypeEditor
		{
			// No custom editor by default, which is what CyDocPropDesc passes to the grid unless a
			// subclass overrides this.
			get { return null; }
		}

        public string Description 
        { 
            get { return m_description; } 
            protected set { m_description = value; }
        }
        public string Name
        {
            get { return m_name; }
            protected set { m_name = value; }
        }
        public string DisplayName
		{
			get { return m_displayName ?? m_name; }
			set { m_displayName = value; }
		}
        public bool ReadOnly
        {
            get { return m_readonly; }
            set { m_readonly = value; }
        }
        public string Catagory
        {
            get { return m_category; }
            protected set { m_category = value; }
        }

		public object Value
		{
			get { return TypeSpecificValue; }
			// Routes through TypeSpecificValue, so change events fire here too. A value of another
			// type fails the cast, and null fails for a value-type T.
			set { TypeSpecificValue = (T)value; }
		}
		public virtual ICyDocProp Clone()
		{
            // Value types and strings go through the copy constructor, since assignment alone
            // gives an independent value. Other types are deep-cloned through the archiver so the
            // copy does not share a mutable value.
            if (typeof (T).IsValueType || typeof (T) == typeof (string))
                return new CyDocProp<T>(this);

			return (ICyDocProp)CyArchiver.DeepClone(this);
		}

		public virtual object ExpressionValue
		{
			// Exposes the value as text, which matches the StringType returned by
			// GetExpressionType.
			get { return Value.ToString(); }
		}

		public virtual CyExprType GetExpressionType(CyExprTypeMgr mgr)
		{
			return mgr.StringType;
		}
	}

	/// <summary>
	/// Integer property that expression evaluation sees as an integer rather than as text.
	/// </summary>
	[Guid("9C5B787B-886E-48a2-A53D-E51C3803AB74")]
	[CySerializable(Version = 1)]
	[CyTypeMapper]
	public class CyIntDocProp : CyDocProp<Int32>
	{
		protected CyIntDocProp(CyArchiver ar)
			: base(ar)
		{
		}

		public CyIntDocProp(string name, string description, Int32 value, bool readOnly, string category)
			: base(name, description, value, readOnly, category)
		{
		}

		public CyIntDocProp(CyIntDocProp src)
			: base(src)
		{

		}

		protected CyIntDocProp(CyIntDocProp src, ICyCloneHelper helper)
			: base(src, helper)
		{
		}

		[CyClonerV2]
		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		private CyIntDocProp Cloner(ICyCloneHelper helper)
		{
			var result = new CyIntDocProp(this, helper);
			return result;
		}

		public override object ExpressionValue
		{
			// Returns the boxed int itself, matching IntType below.
			get { return Value; }
		}

		public override CyExprType GetExpressionType(CyExprTypeMgr mgr)
		{
			return mgr.IntType;
		}

        public override ICyDocProp Clone()
        {
            // Uses the copy constructor; the int is copied by assignment.
            return new CyIntDocProp(this);
        }
    }

	/// <summary>
	/// Property holding a CyDateTime that is exposed to expressions as its ToString text.
	/// </summary>
	[Guid("E6E20F09-7865-456d-9DB6-2D0CAA070F56")]
	[CySerializable(Version = 1)]
    [CyTypeMapper]
	public class CyDateTimeDocProp : CyDocProp<CyDateTime>
	{
		protected CyDateTimeDocProp(CyArchiver ar)
			: base(ar)
		{
		}

		public CyDateTimeDocProp(string name, string description, CyDateTime value, bool readOnly, string category)
			: base(name, description, value, readOnly, category)
		{
		}

		public CyDateTimeDocProp(CyDateTimeDocProp src)
			: base(src)
		{

		}

		protected CyDateTimeDocProp(CyDateTimeDocProp src, ICyCloneHelper helper)
			: base(src, helper)
		{
		}

		[CyClonerV2]
		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		private CyDateTimeDocProp Cloner(ICyCloneHelper helper)
		{
			var result = new CyDateTimeDocProp(this, helper);
			return result;
		}

		public override object ExpressionValue
		{
			get { return Value.ToString(); }
		}

		public override CyExprType GetExpressionType(CyExprTypeMgr mgr)
		{
			return mgr.StringType;
		}

        public override ICyDocProp Clone()
        {
            // Uses the copy constructor directly, bypassing the base's value-type check, so the
            // value is copied by plain assignment.
            return new CyDateTimeDocProp(this);
        }
    }

    /// <summary>
    /// Property holding a vector of strings, exposed to expressions as the vector's ToString text.
    /// </summary>
    [Guid("EF900C36-C2DB-41c2-B3AC-B323EB4B5EAD")]
    [CySerializable(Version = 1)]
    [CyTypeMapper]
    public class CyStringListDocProp : CyDocProp<CyVector<string>>
    {
        protected CyStringListDocProp(CyArchiver ar)
            : base(ar)
        {
        }

        public CyStringListDocProp(string name, string description, CyVector<string> value, bool readOnly, string category)
            : base(name, description, value, readOnly, category)
        {
        }

        protected CyStringListDocProp(CyStringListDocProp src)
            : base(src)
        {
            // Builds a new CyVector from the source's vector, so the copy holds a separate vector
            // object instead of the shared reference the base constructor assigned.
            // SetValueFromConstructor stores it without raising events.
            var value = new CyVector<string>(src.TypeSpecificValue);
            SetValueFromConstructor( value );
        }

        /// <summary>
        /// Relies on the base helper constructor, which takes the value from GetClonedItem.
        /// </summary>
        protected CyStringListDocProp(CyStringListDocProp src, ICyCloneHelper helper)
            : base(src, helper)
        {
        }

        [CyClonerV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyStringListDocProp Cloner(ICyCloneHelper helper)
        {
            var result = new CyStringListDocProp(this, helper);
            return result;
        }

        public override ICyDocProp Clone()
        {
            // Uses the copy constructor, so the copy gets its own vector object instead of going
            // through the base deep clone.
            return new CyStringListDocProp(this);
        }

        public override object ExpressionValue
        {
            get { return Value.ToString(); }
        }

        public override CyExprType GetExpressionType(CyExprTypeMgr mgr)
        {
            return mgr.StringType;
        }
    }

    /// <summary>
    /// Container for a set of CyDocProp objects. 
    /// This container provides a view of CyDocProp objects
    /// which can be displayed in a CyPropBag for PropertyGrids.
    /// The container also supports indexing to support expression
    /// evaluation.
    /// </summary>
	[Guid("43B8706B-DBA9-4263-A73B-838801D351B6")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CyDocPropSet : CyUndoObjImpl, ICyEnumerable<ICyDocProp>, ICyPropEdit
    {
        /// <summary>
        /// Grid descriptor for one property. The base receives the runtime type of the current
        /// value, so the property's Value must be non-null when the descriptor is built. The
        /// descriptor keeps its own clone, so grid edits reach the set only through Import.
        /// </summary>
        private class CyDocPropDesc : CyPropDescriptor
        {
            private ICyDocProp m_prop;

            public CyDocPropDesc(ICyDocProp value)
                : base(value.Value.GetType(), value.DisplayName, value.Value, value.Description,
					   value.Catagory, value.TypeEditor, null, value.Validator, false, null, 0, value.Name)
            {
                m_prop = value.Clone();
            }

            public override object GetValue(object component)
            {
                // Value types and strings are returned as held. Anything else comes from a fresh
                // clone of the held property, so each caller gets its own copy.
                if (m_value == null)
                    return null;

                var type = m_value.GetType();
                if (type.IsValueType || type == typeof(string))
                    return m_value;

                return m_prop.Clone().Value;
            }

            public override void SetValue(object component, object value)
            {
                // Updates the held clone first, so later non-value-type reads return the edited
                // value, then lets the base record it.
                m_prop.Value = value;
				base.SetValue(component, value);
            }
        }

        /// <summary>
        /// Keys are names lowercased with the invariant culture, so "Width" and "WIDTH" map to the
        /// same entry.
        /// </summary>
        private CyDictionary<string, ICyDocProp> m_props;

        public event EventHandler<CyDocPropEventArgs> PropertyChanged;
        public event EventHandler<CyDocPropEventArgs> PropertyChanging;

        protected CyDocPropSet(CyArchiver ar) : base(ar) { }

        public CyDocPropSet()
        {
            m_props = new CyDictionary<string, ICyDocProp>();
        }

        /// <summary>
        /// Each source property is cloned and added through Add, so the copy subscribes to its own
        /// properties. The source keys are reused unchanged.
        /// </summary>
        public CyDocPropSet(CyDocPropSet src)
        {
            m_props = new CyDictionary<string, ICyDocProp>(src.m_props.Count);
            foreach (var item in src.m_props)
                Add(item.Key, item.Value.Clone());
        }

        protected CyDocPropSet(CyDocPropSet src, ICyCloneHelper helper)
            : base(src, helper)
        {
            m_props = new CyDictionary<string, ICyDocProp>(src.m_props.Count);
            foreach (var item in src.m_props)
                Add(item.Key, item.Value.Clone());
        }

        [CyClonerV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyDocPropSet Cloner(ICyCloneHelper helper)
        {
            var result = new CyDocPropSet(this, helper);
            return result;
        }

        public ICyDocProp Lookup(string key)
		{
            ICyDocProp prop;
            // The expression Lookup below treats a null result as "no such property".
            m_props.TryGetValue(key.ToLowerInvariant(), out prop);
            return prop;
        }

        public void Add(ICyDocProp value)
        {
            Add(value.Name, value);
        }

        /// <summary>
        /// The three subscriptions are what let the set re-raise a property's changes. Remove and
        /// Disentangle undo exactly these.
        /// </summary>
        private void Add(string key, ICyDocProp value)
		{
            m_props.Add(key.ToLowerInvariant(), value);
            value.PropertyChanged += value_PropertyChanged;
			value.PropertyChanging += value_PropertyChanging;
			value.ValidatorChanged += value_ValidatorChanged;
        }

        public bool Remove(string key)
		{
            var idx = key.ToLowerInvariant();
            // Handlers are detached before removal, so a removed property no longer raises the
            // set's events. The return value reports whether the key was present.
            if (m_props.ContainsKey(idx))
            {
                m_props[idx].PropertyChanged -= value_PropertyChanged;
				m_props[idx].PropertyChanging -= value_PropertyChanging;
				m_props[idx].ValidatorChanged -= value_ValidatorChanged;
            }
            return m_props.Remove(idx);
        }

        /// <summary>
        /// Detaches the set from every property but leaves them in the dictionary.
        /// </summary>
        public void Disentangle()
        {
            foreach (var prop in m_props.Values)
            {
                prop.PropertyChanged -= value_PropertyChanged;
                prop.PropertyChanging -= value_PropertyChanging;
                prop.ValidatorChanged -= value_ValidatorChanged;
            }
        }

		private void AddToPropBag(ICyDocProp value, CyPropBag bag)
		{
			var desc = new CyDocPropDesc(value);
			// The property's read-only flag becomes the descriptor's, so the grid blocks editing
			// of read-only properties.
			desc.SetReadOnly(value.ReadOnly);
			bag.AddProp(desc);
		}

        /// <summary>
        /// Removes and re-adds the property under its current Name, which unsubscribes and then
        /// resubscribes its handlers.
        /// </summary>
        private void value_ValidatorChanged(object sender, EventArgs e)
        {
            var prop = (ICyDocProp)sender;
            Remove(prop.Name);
            Add(prop);
        }

		private void value_PropertyChanging(object sender, EventArgs e)
		{
			var prop = (ICyDocProp) sender;
			OnPropertyChanging(new CyDocPropEventArgs(prop));
		}

		private void value_PropertyChanged(object sender, EventArgs e)
		{
			var prop = (ICyDocProp)sender;
			OnPropertyChanged(new CyDocPropEventArgs(prop));
		}

        [CyOnDeserializationFixup]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void DeserializationFixup(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            ZalroVio.SuppressUnused(inst);
            ZalroVio.SuppressUnused(oldCD);

            // Both fixup versions do the same work: they re-attach the handlers that were not
            // serialized with the events.
            DoActualFixup();
        }

        [CyOnDeserializationFixupV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void DeserializationFixupV2(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            ZalroVio.SuppressUnused(inst);
            ZalroVio.SuppressUnused(oldCD);

            DoActualFixup();
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void DoActualFixup()
		{
            foreach (var value in m_props.Values)
			{
                value.PropertyChanged += value_PropertyChanged;
				value.PropertyChanging += value_PropertyChanging;
				value.ValidatorChanged += value_ValidatorChanged;
			}
        }

        protected virtual void OnPropertyChanged(CyDocPropEventArgs e)
        {
            CyBasic.RaiseEvent(PropertyChanged, this, e);
        }

        protected virtual void OnPropertyChanging(CyDocPropEventArgs e)
        {
            CyBasic.RaiseEvent(PropertyChanging, this, e);
        }

        private CyDocPropSet Clone()
        {
            // Deep clone through the archiver. Both CopyForElaboration and CopyForUndo use it.
            var clone = (CyDocPropSet)CyArchiver.DeepClone(this);
            return clone;
        }

        public CyDocPropSet CopyForElaboration()
        {
            return Clone();
        }

        public override ICyUndoObj UndoInsert(ICyUndoHost host)
        {
            // Only modification is supported as an undo action; insert, remove and RemoveFromHost
            // report through Trace.Fail, and the first two return null.
            Trace.Fail("This shouldn't be called");
            return null;
        }

        public override ICyUndoObj UndoRemove(ICyUndoHost host)
        {
            Trace.Fail("This shouldn't be called");
            return null;
        }

        public override ICyUndoObj UndoModify(ICyUndoHost host)
        {
            // The host must be an ICyUndoHost<CyDocPropSet>, otherwise the cast throws.
            var cyHost = (ICyUndoHost<CyDocPropSet>)host;
            return cyHost.UndoModify(this);
        }

        public override ICyUndoObj CopyForUndo()
        {
            // The copy keeps this set's undo id but is detached from any host.
            var ret = Clone();
            ret.UndoObjId = UndoObjId;
            ret.UndoHost = null;

            return ret;
        }

        public override void RemoveFromHost(ICyUndoHost host)
        {
            Trace.Fail("This shouldn't be called");
        }

        /// <summary>
        /// For an int property "Count" holding 3 this yields an IntType item with value 3, and for
        /// a string-typed property a StringType item with the ToString text. It returns null when
        /// no property matches the name case-insensitively.
        /// </summary>
        public CyExprItem Lookup(string name, CyExprTypeMgr typeMgr)
        {
            CyExprItem item = null;
            var prop = Lookup(name);
            if (prop != null)
            {
                item = new CyExprItem(prop.GetExpressionType(typeMgr), string.Empty);
                item.SetValue(prop.ExpressionValue);
            }
            return item;
        }

        public int Count
        {
            get { return m_props.Count; }
        }

        /// <summary>
        /// Yields the properties in the dictionary's value order.
        /// </summary>
        public IEnumerator<ICyDocProp> GetEnumerator()
        {
            foreach (var prop in m_props.Values)
            {
                yield return prop;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Export returns a property bag which contains a collection of PropDescriptors.
        /// Each descriptor is given a SerializationMode
        /// such that changes made to the Value will propogate to the application through the import mechanism.
        /// </summary>
        public CyPropBag Export()
        {
            var bag = new CyPropBag();

            // Each descriptor holds a clone of its property, so editing the bag leaves the set
            // unchanged until Import.
            foreach (var prop in m_props.Values)
            {
                AddToPropBag(prop, bag);
            }

            return bag;
        }

        /// <summary>
        /// Import imports data from a property bag back into the CyDocProp objects
        /// contained by the CyDocPropSets
        /// </summary>
        public void Import(CyPropBag propBag)
        {
            foreach (var desc in propBag)
            {
                // Matches by the descriptor's InsensitiveName and assigns through Value, which
                // raises this set's change events when the value differs.
                var prop = Lookup(desc.InsensitiveName);
                prop.Value = desc.GetValue(null);
            }
        }
    }
}
