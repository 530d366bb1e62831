/*
 * Collects parameter definitions with their text and numeric values and turns them into a
 * ParameterCollection, with the text parameters taking the first indices.
 */
namespace CalreTra.TcDriveBase.MotorHandling
{
	using System.Collections.Generic;
	using System.Linq;
	using Privalix.TcDriveCommon.Systems;

	class ParamDefList
	{
		public ParamDefList()
		{
			this.ParamDef = new List<ParameterDefinition>();
			this.ParamDoubleValue = new List<double>();
			this.ParamTextValue = new List<string>();
		}

		public List<ParameterDefinition> ParamDef
		{
			get;
			set;
		}

		public List<double> ParamDoubleValue
		{
			get;
			set;
		}

		public List<string> ParamTextValue
		{
			get;
			set;
		}

		public ParameterCollection CreateParamCollection()
		{
			ParameterCollection paramCol = new ParameterCollection(ParamDef.ToArray(), (double[])null);

			// Each text value pushes a 0.0 onto the front of ParamDoubleValue, so the numeric
			// values line up with their parameter index. Example: texts [a, b] with doubles [5, 6]
			// become [0, 0, 5, 6], and the second loop then sets 5 at index 2 and 6 at index 3.
			for (int i = 0; i < ParamTextValue.Count; i++)
			{
				paramCol.SetTextParameter((uint)i, ParamTextValue[i], null);
				ParamDoubleValue.Insert(0, 0.0);
			}

			for(int i = ParamTextValue.Count; i < ParamDoubleValue.Count; i++)
			{
				paramCol.SetParameter((uint)i, ParamDoubleValue[i]);
			}

			return paramCol;
		}
	}
}
