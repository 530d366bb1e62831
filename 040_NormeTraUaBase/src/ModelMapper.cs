using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace NormeTra.UaBase
{   
    /// <summary>
    /// A handle to the model information for a specific type/instance.
    /// </summary>  
    public class ModelHandle
    {
    	public ModelHandle(
    		object					instance)
    	{   
    		// A handle built without a mapper has a null Mapper. GetModelHandle always creates
    		// handles this way.
    		Mapper    = null;
    		Instance  = instance;
			Mappings  = new List<ModelMapping>();
			LastResults = new List<StatusCode>();
    	}
    	
    	public ModelHandle(
    		object					instance,
    		IModelMapper			mapper)
    	{   
    		Mapper    = mapper;
    		Instance  = instance;
			Mappings  = new List<ModelMapping>();
			LastResults = new List<StatusCode>();
    	}
    	
    	/// <summary>
    	/// The mapper that can be used to read and write values.
    	/// </summary>
    	public IModelMapper Mapper { get; private set; }

    	/// <summary>
    	/// The instance being wrapped.
    	/// </summary>
    	public object Instance { get; private set; }
    	
    	/// <summary>
    	/// The list of attribute mappings.
    	/// </summary>
    	public List<ModelMapping> Mappings { get; private set; }

    	/// <summary>
    	/// The list of responses from the last Read() or Write() operation.
    	/// </summary>
    	public List<StatusCode> LastResults { get; private set; }

    	/// <summary>
    	/// A user defined object.
    	/// </summary>
    	public object UserData { get; set; }
    }

    /// <summary>
    /// Describes the mapping to a browse path.
    /// </summary>
    public class ModelMapping : IFormattable
    {
    	public ModelMapping()
		{
    		AttributeId = (uint)Attributes.Value;
		}

    	public ModelMapping(
    		QualifiedName[]			browseNames)
		{
			this.BrowsePath = browseNames;
    		AttributeId     = (uint)Attributes.Value;
		}
		
    	public ModelMapping(
    		ushort					namespaceIndex,
    		params string[]			browseNames)
		{
	    	// A null name list leaves BrowsePath null, so ToString falls back to the NodeId or
	    	// "(empty)".
	    	if (browseNames != null)
	    	{
				BrowsePath = new QualifiedName[browseNames.Length];
				 
	    		for (int ii = 0; ii < browseNames.Length; ii++)
	    		{
					BrowsePath[ii] = new QualifiedName(browseNames[ii], namespaceIndex);
	    		}
	    	}
	    	
    		AttributeId = (uint)Attributes.Value;
		}
    	
    	public override string ToString()
    	{
    		return ToString(null, null);
    	}
    	
    	public string ToString(string format, IFormatProvider formatProvider)
    	{
    		// The browse path takes precedence over a resolved NodeId when both are set.
    		if (BrowsePath != null)
    		{
    			return AbsoluteName.ToString(BrowsePath);
    		}
    		
    		if (NodeId != null)
    		{
    			return NodeId.ToString(null, null);
    		}
    		
    		return "(empty)";
    	}

    	/// <summary>
    	/// The browse path declared in the UA type model.
    	/// </summary>
    	/// <permission cref="System.Security.PermissionSet">
    	/// Everyone can access this property.
    	/// </permission>
    	public QualifiedName[] BrowsePath { get; internal set; }
    	
    	/// <summary>
    	/// The attribute corresponding to the instance.
    	/// </summary>
    	/// <permission cref="System.Security.PermissionSet">
    	/// Everyone can access this property.
    	/// </permission>
    	public uint AttributeId { get; internal set; }
    	
    	/// <summary>
    	/// The data type exposed for the attribute. 
    	/// </summary>
    	/// <permission cref="System.Security.PermissionSet">
    	/// Everyone can access this property.
    	/// </permission>
    	public TypeInfo DataType { get; internal set; }

    	/// <summary>
    	/// The access level for the attribute. 
    	/// </summary>
    	/// <permission cref="System.Security.PermissionSet">
    	/// Everyone can access this property.
    	/// </permission>
    	public byte AccessLevel { get; internal set; }

    	/// <summary>
    	/// The instance containing the property or field mapped to the attribute.
    	/// </summary>
    	/// <permission cref="System.Security.PermissionSet">
    	/// Everyone can access this property.
    	/// </permission>
    	public object Instance { get; internal set; }
    	
    	/// <summary>
    	/// The type of the field mapped to the attribute.
    	/// </summary>
    	/// <permission cref="System.Security.PermissionSet">
    	/// Everyone can access this property.
    	/// </permission>
    	public Type FieldType { get; internal set; }

    	/// <summary>
    	/// A resolved NodeId (used only at the server to store the actual location in the address space).
    	/// </summary>
    	/// <permission cref="System.Security.PermissionSet">
    	/// Everyone can access this property.
    	/// </permission>
    	public NodeId NodeId { get; set; }
    	
    	/// <summary>
    	/// The status code from the last read operation.
    	/// </summary>
    	/// <permission cref="System.Security.PermissionSet">
    	/// Everyone can access this property.
    	/// </permission>
    	public StatusCode StatusCode { get; set; }

    	/// <summary>
    	/// A user-defined object.
    	/// </summary>
    	/// <permission cref="System.Security.PermissionSet">
    	/// Everyone can access this property.
    	/// </permission>
    	public object MappingData { get; set; }
    }
   
    #region DefaultModelMapper Class
    /// <summary>
    /// The default implementation of the IModelMapper interface.
    /// </summary>
    public class ModelMapper : IModelMapper
    {
        #region IModelMapper Members

        /// <summary>
        /// Returns the set of mappings for an object instance.
        /// </summary>
        /// <param name="namespaceUris">The string table of namespace uris that indexes to namepace index.</param>
        /// <param name="instance">The instance to map.</param>
        /// <returns>Null if the data type does not have a type definition.</returns>
        ModelHandle IModelMapper.GetModelHandle(StringTable namespaceUris, object instance)
        {
            return GetModelHandle(namespaceUris, instance);
        }
        #endregion

        /// <summary>
        /// Returns the attribute value for the specified attribute.
        /// </summary>
        /// <param name="context">Context for the mapping involved in the read.</param>
        /// <param name="mapping">The mapping that controls the value to return.</param>
        DataValue IModelMapper.GetValue(IMapperContext context, ModelMapping mapping)
        {
            return GetValue(context, mapping);
        }

        /// <summary>
        /// Updates the attribute value for the specified attribute.
        /// </summary>
        /// <param name="context">Context for the mapping involved in the write.</param>
        /// <param name="mapping">The mapping that controls the value to set.</param>
        /// <param name="value">The new value for the attribute.</param>
        bool IModelMapper.SetValue(IMapperContext context, ModelMapping mapping, DataValue value)
        {
            return SetValue(context, mapping, value);
        }

        /// <summary>
        /// Returns the attribute value for the specified attribute.
        /// </summary>
        /// <param name="context">Context for the mapping involved in the read.</param>
        /// <param name="mapping">The mapping that controls the value to return.</param>
        public static DataValue GetValue(
            IMapperContext context,
            ModelMapping   mapping)
        {
            if (mapping == null)
            {
                return new DataValue(StatusCodes.BadNoData);
            }
            
            // The access level is checked before the stored status, so a non-readable mapping
            // reports BadNotReadable even after a failed write.
            if ((mapping.AccessLevel & AccessLevels.CurrentRead) == 0)
            {
                return new DataValue(StatusCodes.BadNotReadable);
            }
                
            // A bad status left by an earlier write is returned without reading the property.
            if (StatusCode.IsBad(mapping.StatusCode))
            {
                return new DataValue(mapping.StatusCode);
            }
            
            PropertyDescriptor pd = mapping.MappingData as PropertyDescriptor;

            if (pd != null)
            {
                // read the property value.
                object value = pd.GetValue(mapping.Instance);

                DataValue dataValue = null;

                if (StatusCode.IsBad(mapping.StatusCode))
                {
                    dataValue = new DataValue(mapping.StatusCode);
                }
                else
                {
                    TypeInfo datatype = mapping.DataType;

                    // With no fixed data type, the type is taken from the current runtime value,
                    // so an object-typed property reports whatever its value holds now.
                    if (datatype == null ||  datatype.BuiltInType == 0 || datatype.BuiltInType == BuiltInType.Variant)
                    {
                        datatype = TypeInfo.Construct(value);
                    }

                    value = TypeUtils.Clone(value);

                    dataValue = new DataValue()
                    {
                        WrappedValue    = new Variant(value, datatype),
                        StatusCode      = mapping.StatusCode,
                        ServerTimestamp = DateTime.UtcNow
                    };
                }
               
                // Only the Value attribute carries a source timestamp. The server timestamp is set
                // for every attribute read through a descriptor.
                if (mapping.AttributeId == Attributes.Value)
                {
                    dataValue.SourceTimestamp = DateTime.UtcNow;
                }

                return dataValue;
            }

            Delegate[] call_pair = mapping.MappingData as Delegate[];

            // A mapping with neither a descriptor nor a getter callback is reported as not
            // readable.
            if (call_pair != null && call_pair.Length > 0)
            {
                ModelMappingGetValueHandler callback = call_pair[0] as ModelMappingGetValueHandler;

                if (callback != null)
                {
                    return callback(context);
                }
            }

            return new DataValue(StatusCodes.BadNotReadable);
        }

        /// <summary>
        /// Gets a list of the mapped values for an instance.
        /// </summary>
        /// <param name="context">The read context.</param>
        /// <param name="instance">The instance.</param>
        /// <param name="mappings">The set of mappings.</param>
        public static List<DataValue> Get(
            IMapperContext                context,
            object                        instance,
            IList<ModelMapping>           mappings)
        {
            List<DataValue> values = new List<DataValue>();

            // Null or uninstalled mappings are skipped, so the result can be shorter than the
            // mappings list and its indices need not line up with it.
            for (int ii = 0; ii < mappings.Count; ii++)
            {		
                // check that the mapping is installed.
                if (mappings[ii] != null && mappings[ii].Instance != null)
                {
                    DataValue value = GetValue(context, mappings[ii]);
                    values.Add(value);
                    continue;
                }
            }
            
            return values;
        }

        /// <summary>
        /// Sets the attribute value for the specified attribute.
        /// </summary>
        /// <param name="context">Context for the mapping involved in the write.</param>
        /// <param name="mapping">The mapping that controls the value to set.</param>
        /// <param name="value">The new value for the attribute.</param>
        public static bool SetValue(
            IMapperContext context,
            ModelMapping   mapping,
            DataValue      value)
        {
            if (mapping == null)
            {
                return false;
            }

            // check for read only.
            if ((mapping.AccessLevel & AccessLevels.CurrentWrite) == 0)
            {
                mapping.StatusCode = StatusCodes.BadNotWritable;
                return false;
            }

            PropertyDescriptor pd = mapping.MappingData as PropertyDescriptor;

            if (pd != null)
            {
                // Only a good status writes the value itself.
                if (StatusCode.IsGood(value.StatusCode))
                {
                    try
                    {
                        if (pd.PropertyType.IsInstanceOfType(value.Value))
                        {
                            pd.SetValue(mapping.Instance, value.Value);
                        }
                        else
                        {
                            object defaultValue = value.Value;

                            TypeInfo datatype = mapping.DataType;

                            // ExtensionObject values are unwrapped to their bodies unless the
                            // field itself is typed as an ExtensionObject.
                            if (value.WrappedValue.TypeInfo.BuiltInType == BuiltInType.ExtensionObject)
                            {
                                if (!mapping.FieldType.Name.Contains("ExtensionObject"))
                                {
                                    if (value.WrappedValue.TypeInfo.ValueRank == ValueRanks.Scalar)
                                    {
                                        defaultValue = ((ExtensionObject)defaultValue).Body;
                                    }
                                    else
                                    {
                                        // Array case: a new array of the field's element type is
                                        // built with the same length. Example: three
                                        // ExtensionObjects become a three-element array of their
                                        // bodies.
                                        Array source = (Array)defaultValue;

                                        Array target = Array.CreateInstance(mapping.FieldType.GetElementType(), source.Length);

                                        for (int ii = 0; ii < target.Length; ii++)
                                        {
                                            target.SetValue(((ExtensionObject)source.GetValue(ii)).Body, ii);
                                        }

                                        defaultValue = target;
                                    }
                                }
                            }
                            else if (datatype != null && datatype.BuiltInType != 0 && datatype.BuiltInType != BuiltInType.Variant)
                            {
                                // Other values are cast to the mapping's declared built-in type.
                                // Unset or Variant data types pass the value through unchanged.
                                defaultValue = TypeUtils.Cast(value.Value, datatype.BuiltInType);
                            }

                            pd.SetValue(mapping.Instance, defaultValue);
                        }                       
                    }
                    catch (Exception e)
                    {
                        // On any conversion failure the property is cleared and the mapping keeps
                        // BadTypeMismatch. Because GetValue returns a bad mapping status before
                        // touching the property, later reads also report BadTypeMismatch until a
                        // good write replaces it.
                        TraceBase<TraceStackModuleInfo>.Error(e, "Could not convert mapped value for field '{0}'.", new Variant(mapping.BrowsePath));
                        pd.SetValue(mapping.Instance, null);
                        mapping.StatusCode = StatusCodes.BadTypeMismatch;
                        return false;
                    }
                }
                else
                {
                    // A value whose status is not good clears the property but still succeeds. Its
                    // status is kept on the mapping. Example: writing an Uncertain status stores
                    // null, and since Uncertain is not bad, later reads return null with that
                    // Uncertain status.
                    pd.SetValue(mapping.Instance, null);
                }

                mapping.StatusCode = value.StatusCode;
                return true;
            }

            Delegate[] call_pair = mapping.MappingData as Delegate[];

            // Callback mappings hold a getter at index 0 and a setter at index 1. A setter call
            // always reports success and leaves the mapping's status unchanged.
            if (call_pair != null && call_pair.Length > 1)
            {
                ModelMappingSetValueHandler callback = call_pair[1] as ModelMappingSetValueHandler;

                if (callback != null)
                {
                    callback(context, value);
                    return true;
                }
            }

            return false;
        }
		
        /// <summary>
        /// Sets the mapped value for an instance.
        /// </summary>
        /// <param name="context">The write context.</param>
        /// <param name="instance">The instance.</param>
        /// <param name="mappings">The set of mappings.</param>
        /// <param name="values">The values to write.</param>
        public static void Set(
            IMapperContext                context,
            object                        instance,
            IList<ModelMapping>           mappings,
            IList<DataValue>              values)
        {           
            // Values are read by the same index as mappings, so values needs at least as many
            // entries as mappings. Entries for skipped mappings are ignored, and individual
            // failures are only recorded on each mapping's status.
            for (int ii = 0; ii < mappings.Count; ii++)
            {		
                // check that the mapping is installed.
                if (mappings[ii] != null && mappings[ii].Instance != null)
                {
                    SetValue(context, mappings[ii], values[ii]);
                    continue;
                }
            }
        }
		
        /// <summary>
        /// Returns the set of mappings for an object instance.
        /// </summary>
        /// <param name="namespaceUris">The string table of namespace uris that indexes to namepace index.</param>
        /// <param name="instance">The instance to map.</param>
        public static ModelHandle GetModelHandle(
            StringTable                    namespaceUris,
            object                         instance)
        {			
            // A null instance is rejected. A type without UaTypeDefinitionAttribute yields null
            // rather than an empty handle.
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // create handle.
            ModelHandle handle = new ModelHandle(instance, null);

            // get the type definition.
            UaTypeDefinitionAttribute definition = GetTypeDefinition(instance.GetType());
            
            if (definition == null)
            {
                return null;
            }

            // update links based on browse path in type model.
            foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(instance.GetType()))
            {
                // Top-level properties start with no parent path, so their mappings begin at the
                // instance's own children.
                UpdateBrowsePaths(namespaceUris, instance, null, pd, handle.Mappings);
            }

            return handle;
        }
		        		
        /// <summary>
        /// Updates the browse path and attribute id for the member of an instance.
        /// </summary>
        /// <param name="namespaceUris">The string table of namespace uris that indexes to namepace index.</param>
        /// <param name="browsePaths">The browse paths.</param>
        /// <param name="mappings">The mappings.</param>
        private static void UpdateBrowsePaths(
            StringTable                    namespaceUris,
            object                         instance,
            IList<QualifiedName>           browsePaths,
            PropertyDescriptor             property,
            IList<ModelMapping>            mappings)
        {
            // check for instance declaration attribute.
            UaInstanceDeclarationAttribute declaration = GetInstanceDeclaration(property);
                
            // check for non-instance declaration.
            if (declaration == null)
            {
                return;
            }
		
            // get external namespace uri.
            string namespaceUri = "http://opcfoundation.org/UA/";

            if (!string.IsNullOrEmpty(declaration.NamespaceUri))
            {
                namespaceUri = declaration.NamespaceUri;
            }
			
            // get external browse name.
            string browseName = property.Name;

            if (!string.IsNullOrEmpty(declaration.BrowseName))
            {
                browseName = declaration.BrowseName;
            }
			
            // get external namespace index.
            int namespaceIndex = 0;

            if (namespaceUris != null)
            {
                namespaceIndex = namespaceUris.IndexOf(namespaceUri);

                // When a namespace table is given and the uri is not in it, the property and its
                // whole subtree are left unmapped. Without a table, index 0 is used.
                if (namespaceIndex == -1)
                {
                    return;
                }
            }
			
            // get property type.
            Type fieldType = null;
            object fieldInstance = null;
			
            // Any property type checked here is registered with the framework as a side effect of
            // GetTypeDefinition. Only types carrying UaTypeDefinitionAttribute are treated as
            // complex containers that get walked.
            if (GetTypeDefinition(property.PropertyType) != null)
            {
                fieldType = property.PropertyType;

                if (instance != null)
                {
                    fieldInstance = property.GetValue(instance);
                }
            }
            
            QualifiedName child = new QualifiedName(browseName, (ushort)namespaceIndex);
                                
            if (instance != null)
            {
                ModelMapping mapping = new ModelMapping();
                List<QualifiedName> actualPath = new List<QualifiedName>();

                // A property flagged IsValue supplies the Value attribute of its parent node
                // rather than adding a child node. It looks for a mapping whose browse path equals
                // the parent path exactly and takes that mapping over. Example: complex property B
                // inside A is mapped as [A, B] with no value. Its child C, flagged IsValue, then
                // turns [A, B] into a readable and writable mapping backed by C.
                bool updateMapping = true;

                // check if modifing an existing value.
                if (declaration.IsValue && browsePaths != null && browsePaths.Count > 0)
                {
                    for (int ii = 0; ii < mappings.Count; ii++)
                    {
                        if (mappings[ii].BrowsePath != null && mappings[ii].BrowsePath.Length == browsePaths.Count)
                        {
                            bool match = true;

                            for (int jj = browsePaths.Count-1; jj >= 0; jj--)
                            {
                                if (browsePaths[jj] != mappings[ii].BrowsePath[jj])
                                {
                                    match = false;
                                    break;
                                }
                            }

                            if (match)
                            {
                                mappings[ii].AttributeId = Attributes.Value;
                                mappings[ii].Instance = instance;
                                mappings[ii].FieldType = property.PropertyType;
                                // An access level of 0 in the declaration means read and write.
                                mappings[ii].AccessLevel = declaration.AccessLevel == 0 ? AccessLevels.CurrentReadOrWrite : declaration.AccessLevel;
                                mappings[ii].DataType = TypeInfo.Construct(property.PropertyType);
                                mappings[ii].MappingData = property;
                                updateMapping = false;
                                break;
                            }
                        }
                    }
                }

                if (updateMapping)
                {
                    // build the absolute browse path for the mapping.
                    if (browsePaths != null)
                    {
                        actualPath.AddRange(browsePaths);
                    }
                
                    // For an IsValue property that found no parent mapping, its own name is not
                    // appended, so the new mapping lands on the parent path itself.
                    if (!declaration.IsValue)
                    {
                        actualPath.Add(child);
                    }
                    
                    mapping.BrowsePath = actualPath.ToArray();
                
                    // update the instance to which the mapping applies.
                    mapping.Instance = instance;
                
                    // store the field type for creating new containers.
                    mapping.FieldType = property.PropertyType;

                    // set default attribute id and mapping.
                    mapping.AttributeId = 0;

                    // if the field corresponds to a complex type it no attribute value is associated directly with the instance.
                    // the complex type definition is used to determine its components.
                    if (fieldType == null)
                    {
                        // Only leaf properties get an attribute, an access level and a descriptor.
                        // Complex containers keep AttributeId 0 and AccessLevel 0, so GetValue
                        // reports them as not readable.
                        mapping.AttributeId = declaration.AttributeId == 0 ? Attributes.Value : declaration.AttributeId;
                        mapping.AccessLevel = declaration.AccessLevel == 0 ? AccessLevels.CurrentReadOrWrite : declaration.AccessLevel;
                        mapping.DataType = TypeInfo.Construct(property.PropertyType);
                        mapping.MappingData = property;
                    }

                    // The parent's mapping is added before its children are walked below, so an
                    // IsValue child can find and take it over.
                    mappings.Add(mapping);
                }
            }

            // index child properties if field corresponds to a complex type.
            if (fieldType != null)
            {               
                // check for instance declaration attributes.
                List<QualifiedName> actualBrowsePath = new List<QualifiedName>();
                
                if (browsePaths != null)
                {
                    actualBrowsePath.AddRange(browsePaths);
                }
				
                actualBrowsePath.Add(child);

                // Recursion passes the nested object, or null. A null nested object yields no
                // mappings anywhere in its subtree, because mappings are only created when the
                // instance is not null.
                foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(fieldType))
                {
                    UpdateBrowsePaths(namespaceUris, fieldInstance, actualBrowsePath, pd, mappings);
                }
            }
        }
        
        /// <summary>
        /// Returns the UaTypeDefinitionAttribute for the specified type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>Null if no attribute exists.</returns>
        private static UaTypeDefinitionAttribute GetTypeDefinition(System.Type type)
        {
            // Inherited attributes count, so a subclass of a defined type is also treated as a
            // complex type.
            object[] attributes = type.GetCustomAttributes(typeof(UaTypeDefinitionAttribute), true);

            if (attributes == null || attributes.Length == 0)
            {
                return null;
            }

            for (int ii = 0; ii < attributes.Length; ii++)
            {
                UaTypeDefinitionAttribute attribute = attributes[ii] as UaTypeDefinitionAttribute;

                if (attribute != null)
                {
                    // make sure type is known to the ua framework.
                    TypeUtils.RegisterTypeDefinition(type);

                    // The type is registered only when the attribute is found, never for plain
                    // property types.
                    return attribute;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Returns the UaInstanceDeclarationAttribute for the specified member.
        /// </summary>
        /// <param name="member">The member.</param>
        /// <returns>Null if no attribute exists.</returns>
        private static UaInstanceDeclarationAttribute GetInstanceDeclaration(PropertyDescriptor member)
        {
            // The first matching attribute wins. Properties without one are ignored by the mapper.
            for (int ii = 0; ii < member.Attributes.Count; ii++)
            {
                UaInstanceDeclarationAttribute attribute = member.Attributes[ii] as UaInstanceDeclarationAttribute;

                if (attribute != null)
                {
                    return attribute;
                }
            }

            return null;
        }
    }
    #endregion
}
