/*
 * Turns a runtime object's symbols into a tree of parameter, input and output members, and keeps
 * its dynamically sized data areas and resizable array parameters in step with the configuration.
 * At construction, each symbol that is a data area, parameter or interface pointer becomes one or
 * more members. A byte-array data area that carries XML is paired, by area number, with a
 * configuration area and tracked. When the object enters SAFEOP from PREOP or lower, or when a
 * tracked area reports a change, the configuration area is rebuilt and the new byte sizes are
 * written into the DataAreaSizes parameters. Members are then reattached to a resized cached
 * online buffer. Writing the size relation parameter resizes every array parameter that names it
 * and adds or removes the element members.
 */
namespace TwinCAT.Analytics.Engine
{
    using Privalix.TwinCAT.RuntimeAdapterLib;
    using Privalix.TwinCAT.RuntimeProxyLib;
    using Privalix.TwinCAT.TypeSystem;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Xml;
    using TwinCAT.Measurement.ProjectBase;

    public class Module : ObjectItem, IDisposable
    {
        private static int moduleCount;

        /// <summary>
        /// Holds one entry per tracked online/configuration area pair, in creation order. Both the
        /// SAFEOP transition and the content-change events read from this list.
        /// </summary>
        private List<DynamicDataAreaInfo> dynamicDataAreaInfos;

        /// <summary>
        /// Builds the members from the object's symbols and follows its state. An instanceCount
        /// above 0 numbers the title after the class, e.g. "FFT_3".
        /// </summary>
        internal Module(TcComObjectAdapter obj, int instanceCount = 0)
            : base(obj)
        {
            moduleCount++;
            dynamicDataAreaInfos = new List<DynamicDataAreaInfo>();
            Name = obj.Name;
            if (instanceCount > 0)
            {
                Title = obj.Configuration.DisplayName.Text + "_" + instanceCount;
            }
            // InitParameterSizeChanges must run after InitSymbols because it looks up parameters
            // among the members that InitSymbols creates.
            InitSymbols();
            InitParameterSizeChanges();
            // The handler is subscribed last, so a state change can only arrive once the members
            // and the dynamic area list exist.
            obj.StateChanged += Obj_StateChanged;
        }

        private void Obj_StateChanged(uint oid, TC_TCOM_STATE prevState, TC_TCOM_STATE newState)
        {
            // Only a move into SAFEOP from a state at or below PREOP, in enum order, triggers the
            // rebuild. Moves from states above PREOP leave the areas as they are.
            if (prevState <= TC_TCOM_STATE.TC_TCOM_STATE_PREOP && newState == TC_TCOM_STATE.TC_TCOM_STATE_SAFEOP)
            {
                // first set of online data
                //
                foreach (var di in dynamicDataAreaInfos)
                {
                    // UpdateRelationals is called on each area just before its rebuild.
                    di.UpdateRelationals();
                    OnDynamicDataAreaChanged(di);
                }
            }
        }

        private void CreateDynamicDataAreaInfo(ITcDataArea onlineArea, ITcDataArea configArea)
        {
            var dynamicDataAreaInfo = new DynamicDataAreaInfo(onlineArea, configArea);

            foreach (var dynamic in dynamicDataAreaInfo.Dynamics)
            {
                foreach (var dim in dynamic.Dimensions)
                {
                    // Each bound that names a parameter is linked to the first ModuleParameter
                    // whose short name matches, or to null when none matches. Only parameters
                    // already added when this area is reached can be found.
                    if (!string.IsNullOrEmpty(dim.RelatesToParameter_Upper))
                    {
                        dim.RelatedItem_Upper = subMember.OfType<ModuleParameter>().FirstOrDefault(mp => mp.SymbolShortName == dim.RelatesToParameter_Upper);
                    }
                    if (!string.IsNullOrEmpty(dim.RelatesToParameter_Lower))
                    {
                        dim.RelatedItem_Lower = subMember.OfType<ModuleParameter>().FirstOrDefault(mp => mp.SymbolShortName == dim.RelatesToParameter_Lower);
                    }
                }
            }

            // Later content changes follow the same rebuild path as the SAFEOP transition.
            dynamicDataAreaInfo.ContentChanged += DynamicDataAreaInfo_ContentChanged;

            dynamicDataAreaInfos.Add(dynamicDataAreaInfo);
        }

        private void DynamicDataAreaInfo_ContentChanged(object sender, EventArgs e)
        {
            OnDynamicDataAreaChanged((DynamicDataAreaInfo)sender);
        }

        private void OnDynamicDataAreaChanged(DynamicDataAreaInfo dynamicDataAreaInfo)
        {
            // With more than one dynamic, the whole configuration area is cleared and rebuilt.
            // With one, FillDynamicDataArea adjusts the existing symbols in place.
            if (dynamicDataAreaInfo.Dynamics.Count() > 1)
            {
                ClearDynamicDataArea(dynamicDataAreaInfo);
            }

            // The order matters: filling first fixes the area's size, UpdateDataAreaSizes then
            // writes that size, and AddDynamicMember finally binds members to the resized buffer.
            var tcOnlineBuffer = FillDynamicDataArea(dynamicDataAreaInfo);

            UpdateDataAreaSizes();

            AddDynamicMember(dynamicDataAreaInfo, tcOnlineBuffer);
        }

        private void ClearDynamicDataArea(DynamicDataAreaInfo dynamicDataAreaInfo)
        {
            // Members are detached before the symbols are removed, so no member keeps pointing at
            // a deleted symbol.
            foreach (TcSymbol symbol in dynamicDataAreaInfo._configDataArea.SubSymbols)
            {
                var charSym = subMember.OfType<ModuleMember>().FirstOrDefault(mem => mem.SymbolName == symbol.Name);
                if (charSym != null)
                {
                    charSym.SetDynamicSymbol(null);
                }
            }

            dynamicDataAreaInfo._configDataArea.Symbols.RemoveAll();
        }

        private TcTypedBuffer FillDynamicDataArea(DynamicDataAreaInfo dynamicDataAreaInfo)
        {
            var configDataArea = dynamicDataAreaInfo._configDataArea;

            var tcOnlineArea = dynamicDataAreaInfo._onlineDataArea;

            var typeSystem = TcObject.RuntimeAdapter.TypeSystem;

            // This is the running bit offset. Each new symbol is created at the current sum, and
            // the sum then advances by that symbol's BitSize. For example, a first symbol of 128
            // bits starts at 0 and the next one starts at 128.
            long sumBitSize = 0;

            foreach (var dyn in dynamicDataAreaInfo.Dynamics)
            {
                // The base type is resolved by GUID once per dynamic. The array case and each
                // scalar of the default case share it.
                var typeRef = typeSystem.LookupTypeByGuid(dyn.BaseTypeId).CreateTypeRef();
                var props = new TcPropertyCollection();
                foreach (var kvp in dyn.Properties)
                {
                    props.CreateItem(kvp.Key, kvp.Value, null);
                }

                switch (dyn.SymbolType)
                {
                    case DynamicDataAreaSymbolType.Array:
                        {
                            var arrInfo = new TcArrayInfoCollection();

                            // The array type gets one dimension per entry in Dimensions, each
                            // created from 0 and that dimension's Size.
                            foreach (var dim in dyn.Dimensions)
                            {
                                arrInfo.CreateItem(0, dim.Size);
                            }

                            var arrTypeRef = typeSystem.TypeFactory.CreateArrayType(typeRef, arrInfo).CreateTypeRef();

                            var relatedModuleMember = SubMember.OfType<ModuleMember>().FirstOrDefault(m => m.SymbolShortName == dyn.Name);
                            // An older symbol with the same short name is removed only when a
                            // member of that name exists. That member is then repointed at the new
                            // symbol.
                            if (relatedModuleMember != null)
                            {
                                ITcDataAreaSymbol oldSymbol = null;
                                foreach (ITcDataAreaSymbol symbol in configDataArea.Symbols)
                                {
                                    if (symbol.ShortName == dyn.Name)
                                    {
                                        oldSymbol = symbol;
                                        break;
                                    }
                                }
                                if (oldSymbol != null)
                                {
                                    configDataArea.Symbols.RemoveItem(oldSymbol);
                                }
                            }
                            var newSym = configDataArea.Symbols.CreateItem(dyn.Name, arrTypeRef, 0, TcDataAreaSymbolFlags.TCSE_MAPPABLE, sumBitSize, sumBitSize, props);
                            relatedModuleMember?.SetDynamicSymbol(newSym);
                            sumBitSize += newSym.BitSize;
                        }
                        break;

                    // Non-array dynamics expand each dimension into scalar symbols named
                    // DisplayName_NN. Existing ones whose display name starts with DisplayName are
                    // counted, and those past Size are removed. For example, with 5 existing and
                    // Size 3, the 4th and 5th go; with 5 existing and Size 6, only one new symbol,
                    // DisplayName_05, is created.
                    default:
                        {
                            foreach (var dim in dyn.Dimensions)
                            {
                                var existingIndx = 0;
                                // Surplus symbols are collected first and removed after the loop,
                                // not while the Symbols collection is being enumerated.
                                var toRemove = new List<ITcDataAreaSymbol>();
                                foreach (ITcDataAreaSymbol item in configDataArea.Symbols)
                                {
                                    if (item.DisplayName.Text.StartsWith(dyn.DisplayName))
                                    {
                                        existingIndx++;

                                        if (existingIndx > dim.Size)
                                        {
                                            toRemove.Add(item);
                                        }
                                    }
                                }
                                for (int i = 0; i < toRemove.Count; i++)
                                {
                                    // remove from subMembers
                                    var member = subMember.OfType<ModuleMember>().FirstOrDefault(m => m.SymbolShortName == toRemove[i].ShortName);
                                    configDataArea.Symbols.RemoveItem(toRemove[i]);
                                    // The member that mirrors the removed symbol leaves the tree
                                    // together with it.
                                    RemoveMember(member);
                                }

                                for (int i = existingIndx; i < dim.Size; i++)
                                {
                                    // The d2 format pads the index to two digits, so index 5 gives
                                    // "_05" and index 12 gives "_12".
                                    var newSym = configDataArea.Symbols.CreateItem(string.Format("{0}_{1:d2}", dyn.DisplayName, i), typeRef, 0, TcDataAreaSymbolFlags.TCSE_MAPPABLE, sumBitSize, sumBitSize, props);
                                    sumBitSize += newSym.BitSize;
                                }
                            }
                        }
                        break;

                }
            }

            // The offset and data type updates run after every symbol has been created or removed.
            configDataArea.UpdateSymbolBitOffsets();

            configDataArea.UpdateDataType();

            // fill intesnal buffer
            var tcOnlineBuffer = tcOnlineArea.GetBuffer(TcDataAccessMethod.Cached);
            // The cached online buffer is resized to the configuration area's byte size, so every
            // symbol attached later fits inside it.
            uint sumOnlineSize = configDataArea.GetByteSize(configDataArea.Target);

            tcOnlineBuffer.Resize(sumOnlineSize, true);
            return tcOnlineBuffer;
        }

        private void UpdateDataAreaSizes()
        {
            // The nth data area in the configuration is paired with the parameter
            // DataAreaSizes[n]. The loop stops at the first index that has no such parameter. For
            // example, with two areas but only DataAreaSizes[0] present, only the first area is
            // written.
            int areaIndx = 0;
            foreach (var area in TcObject.Configuration.Symbols.OfType<ITcDataArea>())
            {
                var dataAreaSizeParameter = subMember.OfType<ModuleParameter>().FirstOrDefault(p => p.SymbolShortName == $"DataAreaSizes[{areaIndx}]");
                if (dataAreaSizeParameter == null)
                {
                    return;
                }
                var sizeValue = dataAreaSizeParameter.Symbol.GetValue();
                dataAreaSizeParameter.ReadValue();

                // set
                area.UpdateDataType();
                // Sub-value 0 receives the area number and sub-value 1 receives the area's byte
                // size. The byte size is taken after UpdateDataType, so it reflects the rebuilt
                // symbols.
                sizeValue.SubValues[0].Data = BitConverter.GetBytes(area.AreaNo);
                sizeValue.SubValues[1].Data = BitConverter.GetBytes(area.GetByteSize(area.Target));
                areaIndx++;
                dataAreaSizeParameter.ReadValue();
            }
        }

        private void AddDynamicMember(DynamicDataAreaInfo dynamicDataAreaInfo, TcTypedBuffer tcOnlineBuffer)
        {
            var configDataArea = dynamicDataAreaInfo._configDataArea;

            var tcOnlineArea = dynamicDataAreaInfo._onlineDataArea;

            int memberIndx = 0;
            // Every sub-symbol of the configuration area is attached to the same cached online
            // buffer, so the members share one block of online data.
            foreach (ITcAdsSymbol symbol in configDataArea.SubSymbols)
            {
                // attach internal buffer
                symbol.AttachBuffer((int)TcDataAccessMethod.Cached, tcOnlineBuffer);

                var symName = symbol.DisplayName.Text;
                var member = subMember.OfType<ModuleMember>().FirstOrDefault(p => p.SymbolShortName == symName);
                
                // The member index comes from the text after the last underscore, so "Val_03"
                // gives 3. When that text is not a number, TryParse sets the index to 0.
                int.TryParse(symbol.DisplayName.Text.Split('_').Last(), out memberIndx);
                
                if (member == null)
                {
                    // Symbols with no member get a new output or input according to the area type.
                    // For any other area type, no member is created.
                    if (dynamicDataAreaInfo.AreaType == TcDataAreaType.TCDW_OUT)
                    {
                        addOutput(symbol, tcOnlineArea, memberIndx);
                    }
                    else if (dynamicDataAreaInfo.AreaType == TcDataAreaType.TCDW_IN)
                    {
                        addInput(symbol, tcOnlineArea, memberIndx);
                    }
                }
                else
                {
                    // update
                    member.SetDynamicSymbol(symbol);
                }
                memberIndx++;
            }

            // ToArray takes a snapshot so that RemoveMember does not change the sequence being
            // enumerated. Members still left without a Symbol after the rebuild are dropped.
            foreach (var _member in subMember.OfType<ModuleMember>().Where(member => member.Symbol == null).ToArray())
            {
                RemoveMember(_member);
            }
        }

        private void InitSymbols()
        {
            foreach (var symbol in TcObject.Symbols)
            {
                addSymbol(symbol);
            }
        }

        private void addSymbol(ITcSymbol symbol)
        {
            string symName = symbol.Name;

            // process data area
            var dataArea = symbol as ITcDataArea;
            var moduleParameter = symbol as ITcParameter;
            var interfacePointer = symbol as ITcInterfacePointer;

            if (dataArea != null)
            {
                // An area counts as dynamic when the TCDFL_ARRAY_OF_BYTE flag is set.
                var isDynamic = (dataArea.Flags & TcDataAreaFlags.TCDFL_ARRAY_OF_BYTE) == TcDataAreaFlags.TCDFL_ARRAY_OF_BYTE;

                // For non-dynamic areas, every member keeps index -1. For dynamic areas, symbols
                // are numbered 0, 1, 2 in enumeration order.
                int dynamicIndex = -1;

                if (dataArea.AreaType == TcDataAreaType.TCDW_IN)
                {
                    foreach (ITcSymbol sym in dataArea.Symbols)
                    {
                        if (isDynamic)
                        {
                            dynamicIndex++;
                        }
                        addInput(sym, dataArea, dynamicIndex);
                        var offs = sym.BitOffset;
                    }
                }
                else if (dataArea.AreaType == TcDataAreaType.TCDW_OUT)
                {
                    foreach (ITcSymbol sym in dataArea.Symbols)
                    {
                        if (isDynamic)
                        {
                            dynamicIndex++;
                        }
                        addOutput(sym, dataArea, dynamicIndex);
                        var offs = sym.BitOffset;
                    }
                }

                if (isDynamic && !string.IsNullOrEmpty(dataArea.Xml))
                {
                    // search for config DA
                    var areaOnline = dataArea;
                    ITcDataArea areaConfig = null;
                    foreach (var cfgDA in TcObject.Configuration.Symbols)
                    {
                        // The null-conditional skips configuration symbols that are not data
                        // areas, because their null AreaNo never equals the online area number.
                        if ((cfgDA as ITcDataArea)?.AreaNo == areaOnline.AreaNo)
                        {
                            areaConfig = cfgDA as ITcDataArea;
                            break;
                        }
                    }

                    if (areaConfig != null)
                    {
                        CreateDynamicDataAreaInfo(areaOnline, areaConfig);
                        return;
                    }
                }
            }

            // modules level
            else if (moduleParameter != null)
            {
                // For a combined type, each sub-symbol becomes its own parameter, numbered from 0,
                // and carries the parent's parameter properties and type properties.
                if (moduleParameter.Category == TcTypeCategory.CombinedType)
                {
                    // show each member
                    int dynamicIndex = 0;
                    foreach (ITcSymbol item in moduleParameter.SubSymbols)
                    {
                        addParameter(item, moduleParameter.ParameterProperties, moduleParameter.Type.Properties, dynamicIndex++);
                    }
                }
                else
                {
                    addParameter(moduleParameter);
                    return;
                }
            }
            else if (interfacePointer != null)
            {
                // Interface pointers are listed as parameters with no properties and index -1.
                addParameter(interfacePointer);
            }
        }

        private void addParameter(ITcSymbol symbol, ITcModulePropertyCollection props = null, ITcPropertyCollection typeProps = null, int dynamicIndex = -1)
        {
            var mp = new ModuleParameter(symbol, null, dynamicIndex, props: props, typeProps: typeProps);
            this.AddMember(mp);
        }

        private void addOutput(ITcSymbol symbol, ITcDataArea dataArea, int dynamicIndex = -1)
        {
            var mp = new ModuleOutput(symbol, dataArea, dynamicIndex);
            this.AddMember(mp);
        }

        private void addInput(ITcSymbol symbol, ITcDataArea dataArea, int dynamicIndex = -1)
        {
            var mp = new ModuleInput(symbol, dataArea, dynamicIndex);
            this.AddMember(mp);
        }

        private void InitParameterSizeChanges()
        {
            // search for resize parameter in module
            var parameter = subMember.OfType<ModuleParameter>().FirstOrDefault(p => !string.IsNullOrEmpty(p.SizeRelationParameter));
            if (parameter != null)
            {
                // register events on size relation parameter
                var relationParameter = subMember.OfType<ModuleParameter>().FirstOrDefault(p => p.SymbolShortName == parameter.SizeRelationParameter);
                if (relationParameter != null)
                {
                    relationParameter.OnWriteValue += SizeRelationParameter_OnWriteValue;
                }
            }
        }

        private void SizeRelationParameter_OnWriteValue(object sender, ValueEventArgs e)
        {
            // get typesystem
            var typeSystem = TcObject.RuntimeAdapter.TypeSystem;

            // get new size
            var sizeRelationParameter = (ModuleParameter)sender;

            // The written value is the new element count, unboxed as uint.
            var newSize = (uint)sizeRelationParameter.ReadValue();

            // search for resizable parameters
            List<ITcParameter> resizeSymbolsOld = new List<ITcParameter>();

            // A configuration parameter is selected when its type properties, or failing that its
            // parameter properties, have WBC_SizeRelationParameter set to this parameter's short
            // name. The found flag stops a parameter that matches in both places from being added
            // twice.
            foreach (ITcParameter parameter in TcObject.Configuration.Parameters)
            {
                bool found = false;
                foreach (ITcProperty prop in parameter.Type.Properties)
                {
                    if (prop.Name == "WBC_SizeRelationParameter" && prop.Value == sizeRelationParameter.SymbolShortName)
                    {
                        resizeSymbolsOld.Add(parameter);

                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    foreach (ITcModuleProperty prop in parameter.ParameterProperties)
                    {
                        if (prop.Name == "WBC_SizeRelationParameter" && prop.Value == sizeRelationParameter.SymbolShortName)
                        {
                            resizeSymbolsOld.Add(parameter);
                            break;
                        }
                    }
                }
            }

            foreach (var resizeSymbolOld in resizeSymbolsOld)
            {
                // get symbol from online collection
                ITcParameter resizeSymbol = (ITcParameter)TcObject.Symbols.LookupItemByPid(resizeSymbolOld.Ptcid);

                // get additional size
                var additionalSizeParameter = subMember.OfType<ModuleParameter>().FirstOrDefault(p => p.SymbolShortName.StartsWith(resizeSymbolOld.ShortName));
                // The extra size comes from the first member whose short name starts with the
                // parameter's short name, or is 0 when there is none.
                uint additionalSize = additionalSizeParameter != null ? additionalSizeParameter.AdditionalSize : 0;

                // Each matched parameter must be an array parameter, otherwise this cast throws.
                var resizeSymbolOldArray = (ITcArrayParameter)resizeSymbolOld;

                // calculate new size
                var config_dim = resizeSymbolOldArray.GetDim(0);
                var config_size = config_dim.Elements;

                // For example, with 10 configured elements, a written value of 6 and an extra size
                // of 2, size is 8. Elements 9 and 8 are removed, highest index first. With a
                // written value of 12 and no extra size, elements 10 and 11 are added with indices
                // 10 and 11.
                uint size = newSize + additionalSize;

                // remove old param nodes on downsize
                for (long indx = config_size - 1; indx >= size; indx--)
                {
                    ModuleParameter modParam = SubMember.OfType<ModuleParameter>().Last(p => p.SymbolShortName == resizeSymbolOld.SubSymbols[(int)indx].ShortName);
                    RemoveMember(modParam);
                }

                config_dim.Elements = (int)size;
                resizeSymbolOldArray.SetDim(0, config_dim);

                // attach buffer
                var targetBuffer = resizeSymbol.GetBuffer(TcDataAccessMethod.Cached);

                // The online parameter's cached buffer is resized to the new array byte size and
                // then attached to the configuration parameter, so both read the same data.
                targetBuffer.Resize(resizeSymbolOldArray.Type.GetByteSize(), true);
                resizeSymbolOld.AttachBuffer((int)TcDataAccessMethod.Cached, targetBuffer);

                // add new param nodes on upsize and fix buffers afterwards
                for (int member = (int)config_size; member < size; member++)
                {
                    ITcSymbol symbol = resizeSymbolOldArray.SubSymbols[member];

                    // add to root
                    addParameter(symbol, resizeSymbolOld.ParameterProperties, resizeSymbolOld.Type.Properties, member);

                    var bytes = symbol.GetValue().Data;
                }
            }
        }

        public override string ToString()
        {
            return this.Title;
        }
    }
}
