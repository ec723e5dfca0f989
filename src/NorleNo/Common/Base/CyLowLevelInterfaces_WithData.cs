/*
 * Contracts for property export and import, cloning, custom serialized data, countable
 * enumeration, random numbers, scoped actions, block containers and a visitor over register-map
 * elements. Implementations supply behaviour; these interfaces only fix the signatures callers
 * rely on.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace NorleNo.Common.Base
{
    public interface ICyPropEdit
    {
        /// <summary>
        /// Puts properties into a bag to pass to the UI.
        /// </summary>
        /// <returns></returns>
        CyPropBag Export();

        /// <summary>
        /// Imports the specified property bag.
        /// </summary>
        /// <param name="propBag">The property bag.</param>
        void Import(CyPropBag propBag);
    }

    public interface ICyCloneHelper
    {
        /// <summary>
        /// Records a source-to-clone pair that GetClonedItem can later look up by the source.
        /// </summary>
        void AddToMap(object src, object clonedObj);
        object GetClonedItem(object item);
    }

    public interface ICyCloneable<T> : ICloneable
    {
        /// <summary>
        /// Hides the object-returning ICloneable.Clone with a typed one; implementers still provide
        /// both.
        /// </summary>
        new T Clone();
    }

    /// <summary>
    /// An interface that a custom data item must implement to be deserialized
    /// </summary>
    public interface ICyCustomData : IXmlSerializable, ICyCloneable<ICyCustomData>, ICloneable
    {
        CySerializationMode DataType { get; }
        string CanonicalAnchor { get; set; }
        CyErr DeserializationCleanup(CyAbsPath canonicalAnchor);
    }

    /// <summary>
    /// Covariant in T, so an ICyEnumerable of a derived type can stand in for one of a base type.
    /// </summary>
    public interface ICyEnumerable<out T> : IEnumerable<T>
    {
        int Count { get; }
    }

    public interface ICyRandom
    {
        /// <summary>
        /// Same shapes as System.Random's Next and NextDouble, so a Random wrapper or a fixed
        /// sequence can be substituted.
        /// </summary>
        int Next();
        int Next(int max);
        int Next(int min, int max);
        double NextDouble();
    }

    public interface ICyScopedAction
    {
        IDisposable NewScope();
        void OpenScope();
        void CloseScope();
        bool TryExecute();
        void ForceExecute();
    }

    public interface ICyBlockContainer
    {
        string FullName { get; }
        IEnumerable<CyBlockInst> Blocks { get; }
        CyErr AddSubBlock(CyBlockInst subBlock);
        CyBlockElement GetElementByFullName(string fullName);
    }

    public interface ICyBlockRegMapVisitable
    {
        void Visit(ICyBlockRegMapVisitor visitor);
    }

    /// <summary>
    /// One Visit overload per element type, so an element's own Visit picks the overload by its
    /// static type.
    /// </summary>
    public interface ICyBlockRegMapVisitor
    {
        void Visit(CyBlockRegMap blockRegMap);
        void Visit(CyBlockInst blockInst);
        void Visit(CyRegister register);
        void Visit(CyRegField regField);
        void Visit(CyRegFieldValue regFieldValue);
        void Visit(CyMemory memory);
    }
}
