using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Adds attributes to types before they are used.
    /// </summary>
    internal sealed class ModelTypeDescriptionProvider : TypeDescriptionProvider
    {
        #region Public Methods
        /// <summary>
        /// Creates an instance of the type description provider.
        /// </summary>
        public ModelTypeDescriptionProvider()
            : this(typeof(object))
        {
        }

        /// <summary>
        /// Creates an instance of the type description provider.
        /// </summary>
        /// <param name="type"></param>
        public ModelTypeDescriptionProvider(Type type)
            : this(TypeDescriptor.GetProvider(type))
        {
        }

        /// <summary>
        /// Creates an instance of the type description provider.
        /// </summary>
        /// <param name="parent"></param>
        public ModelTypeDescriptionProvider(TypeDescriptionProvider parent)
            : base(parent)
        {
        }

        /// <summary>
        /// Adds an attribute provider for a type.
        /// </summary>
        /// <param name="type"></param>
        public static void Add(Type type)
        {
            lock (s_lock)
            {
                // Nothing in this class adds entries to s_descriptors here; the first
                // GetTypeDescriptor call for the type adds them, so repeated Add calls before that
                // register another provider.
                if (!s_descriptors.ContainsKey(type))
                {
                    TypeDescriptionProvider provider = TypeDescriptor.GetProvider(type);
                    ModelTypeDescriptionProvider modelProvider = new ModelTypeDescriptionProvider(provider);
                    // Building the descriptor up front fills the cache before the provider is
                    // registered with TypeDescriptor.
                    modelProvider.GetTypeDescriptor(type, null);
                    TypeDescriptor.AddProvider(modelProvider, type);
                }
            }
        }

        /// <summary>
        /// Removes the cached type information.
        /// </summary>
        /// <param name="type"></param>
        public static void Clear(Type type)
        {
            lock (s_lock)
            {
                // Only the cached descriptor is removed; the registered provider stays, and the
                // next lookup builds a new one.
                s_descriptors.Remove(type);
            }
        }

        /// <summary>
        /// Removes all cached type information.
        /// </summary>
        public static void Clear()
        {
            lock (s_lock)
            {
                s_descriptors.Clear();
            }
        }
        #endregion

        #region TypeDescriptionProvider Overrides
        /// <summary>
        /// Returns the descriptor for the specified type. 
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="instance"></param>
        /// <returns></returns>
        public override sealed ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            // The lock is held while the parent provider runs, so every descriptor lookup in the
            // process is serialized through it.
            lock (s_lock)
            {
                ICustomTypeDescriptor descriptor = null;

                if (!s_descriptors.TryGetValue(objectType, out descriptor))
                {
                    ICustomTypeDescriptor typeDescriptor = base.GetTypeDescriptor(objectType, instance);
                    ModelTypeDescriptor nodeDescriptor = new ModelTypeDescriptor(typeDescriptor);
                    // The cache is keyed only by type, so the first instance passed decides the
                    // descriptor used for all later instances of that type.
                    descriptor = s_descriptors[objectType] = nodeDescriptor;
                }

                return descriptor;
            }
        }
        #endregion

        #region Private Fields
        private static object s_lock = new object();
        private static readonly Dictionary<Type, ICustomTypeDescriptor> s_descriptors = new Dictionary<Type, ICustomTypeDescriptor>();
        #endregion
    }
}
