/*
 * Resolves type names during binary deserialization of template content. Names from the older
 * BillAnalysis.Client, BillAnalysisService.Model and Plugins.DataImport namespaces are mapped to
 * the current types, so content written under those names still loads. Generic List names are
 * matched by substring and rebuilt as a List of the mapped type. Any other name is loaded from its
 * own assembly and allowed only if IsPermittedType accepts it; otherwise a SerializationException
 * is thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace RelationshipDepict.Import
{
    public class TmplateSerializationBinder : SerializationBinder
    {

        /// <summary>
        /// The key is the full type name as written in the stream, and the value is the type it
        /// binds to now.
        /// </summary>
        private static readonly Dictionary<string, Type> ConverterTypes;
       static TmplateSerializationBinder()
        {
            ConverterTypes = new Dictionary<string, Type>();
            ConverterTypes.Add("BillAnalysisService.Model.DataTemplateDto", typeof(RelationshipDepict.Dto.DataTemplateDto));
            ConverterTypes.Add("BillAnalysis.Client.TemplateModel", typeof(TemplateModel));
            ConverterTypes.Add("BillAnalysis.Client.TableHeaderMap", typeof(TableHeaderMap));
            ConverterTypes.Add("BillAnalysis.Client.BankFlowDirectionMap", typeof(BankFlowDirectionMap));
            ConverterTypes.Add("BillAnalysis.Client.BankFlowMapExtend", typeof(BankFlowMapExtend));
            ConverterTypes.Add("BillAnalysis.Client.TableHeader", typeof(TableHeader));
            ConverterTypes.Add("BillAnalysis.Client.AutoIdentificationLAC", typeof(AutoIdentificationLAC));
            ConverterTypes.Add("BillAnalysis.Client.NumericType", typeof(NumericType));


            // Other current-namespace names are not listed. They go through the assembly-load path
            // and pass the check because they live in this assembly.
            ConverterTypes.Add("RelationshipDepict.Import.TemplateModel", typeof(TemplateModel));
            ConverterTypes.Add("Plugins.DataImport.TableHeaderMap", typeof(TableHeaderMap));
            ConverterTypes.Add("Plugins.DataImport.BankFlowDirectionMap", typeof(BankFlowDirectionMap));
            ConverterTypes.Add("Plugins.DataImport.BankFlowMapExtend", typeof(BankFlowMapExtend));
            ConverterTypes.Add("Plugins.DataImport.TableHeader", typeof(TableHeader));
            ConverterTypes.Add("Plugins.DataImport.AutoIdentificationLAC", typeof(AutoIdentificationLAC));
            ConverterTypes.Add("Plugins.DataImport.NumericType", typeof(NumericType));
        }

        public override Type BindToType(string assemblyName, string typeName)
        {

            // Names without List need an exact match. For example, a generic Dictionary name goes
            // through this exact lookup.
            if (!typeName.Contains("System.Collections.Generic.List"))
            {
                if (ConverterTypes.ContainsKey(typeName))
                {
                    return ConverterTypes[typeName];
                }
            }
            else {
                // The first key found inside the name wins. For example, a List`1 name that
                // contains Plugins.DataImport.TableHeaderMap becomes List<TableHeaderMap>. Each
                // TableHeader key is also a substring of the matching TableHeaderMap name, so key
                // order matters when adding names.
                var targetTypeName = ConverterTypes.Keys.FirstOrDefault(T => typeName.Contains(T));

                if (targetTypeName != null)
                {
                    Type generic = typeof(List<>);
                    // Make a list of the collection type
                    return ((generic.MakeGenericType(ConverterTypes[targetTypeName])));
                }
            }
            // Assembly.Load throws if the named assembly cannot be loaded, and an unknown type
            // name gives null, which is rejected below.
            var type = Assembly.Load(assemblyName).GetType(typeName);
            if (type == null || !IsPermittedType(type))
            {
                throw new SerializationException(string.Format("Type {0} is not permitted in template content.", typeName));
            }
            return type;
        }

        /// <summary>
        /// Arrays are checked by their element type. Generic types pass only if they are
        /// Nullable&lt;&gt; or defined in List&lt;&gt;'s assembly and namespace, and every type
        /// argument also passes. For example, List&lt;int[]&gt; is accepted, but a List of a type
        /// from some other library is rejected.
        /// </summary>
        private static bool IsPermittedType(Type type)
        {
            if (type.IsArray)
            {
                return IsPermittedType(type.GetElementType());
            }
            if (type.IsGenericType)
            {
                var definition = type.GetGenericTypeDefinition();
                var collectionDefinition = definition == typeof(Nullable<>)
                    || (definition.Assembly == typeof(List<>).Assembly && definition.Namespace == typeof(List<>).Namespace);
                return collectionDefinition && type.GetGenericArguments().All(IsPermittedType);
            }
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(object))
            {
                return true;
            }
            // Any other type must come from this assembly or from the DTO assembly.
            return type.Assembly == typeof(TmplateSerializationBinder).Assembly
                || type.Assembly == typeof(RelationshipDepict.Dto.DataTemplateDto).Assembly;
        }
    }
}
