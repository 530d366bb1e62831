/*
 * Holds rotary motor data read from a motor addendum. The shaft-option and IP-class setters and
 * InitializeModel fill the shaft flags, an IP class per shaft variant, the bearing distance tables
 * and the keys for flange, bearings, shaft material and flange screwings. The Get methods resolve
 * those keys against dictionaries in MotorAddendaPoolExtra.Instance and return null when a key is
 * empty or not found. HasBearingInfo is true only when both bearing keys and both distance tables
 * are filled, which decides whether BaseMotorTypeGroup.AddMotor also adds the motor to the
 * bearing-information group.
 */
namespace CalreTra.TcDriveBase.Models
{
	using CalreTra.TcDriveBase.Helper;
	using Privalix.TcDriveCommon.Unit;
	using System.Collections.Generic;
	using Privalix.TcDriveCommon.Collections;
	using System.Linq;
	using Privalix.TcDriveCommon.Helper;

	public abstract class RotaryMotorAddDataModel : MotorAddDataModel
	{
		// Depending on the first value the shaft option is smooth or featherkey
		private static readonly Dictionary<int, PrivalixMotorShaft> ShaftDbDict =
				new Dictionary<int, PrivalixMotorShaft>()
				{
					{ 0, PrivalixMotorShaft.SmoothShaft },
					{ 1, PrivalixMotorShaft.FeatherKeyGroove | PrivalixMotorShaft.SmoothShaft},
					{ 2, PrivalixMotorShaft.SealingRingSmoothShaft | PrivalixMotorShaft.SmoothShaft},
					{ 3, PrivalixMotorShaft.SealingRingFeatherKeyGroove |
						 PrivalixMotorShaft.FeatherKeyGroove |
						 PrivalixMotorShaft.SealingRingSmoothShaft |
						 PrivalixMotorShaft.SmoothShaft
					},
					{ 7, PrivalixMotorShaft.SealingRingFeatherKeyGroove |
						 PrivalixMotorShaft.FeatherKeyGroove |
						 PrivalixMotorShaft.SealingRingSmoothShaft |
						 PrivalixMotorShaft.SmoothShaft |
						 PrivalixMotorShaft.SealingRingFeatherKeySealingAir |
						 PrivalixMotorShaft.SealingRingSmoothShaftSealingAir
					}
				};

		// IP class option depending on the shaft
		private Dictionary<PrivalixMotorShaft, IPClassEnumType> IPClassDict = new Dictionary<PrivalixMotorShaft, IPClassEnumType>();

		// shaft distance between bearing A and the shaft centre point in system siee (values in m)
		private Dictionary<MotorAddDataConfigEnum, MDDouble> DistBearingAtoShaft = new Dictionary<MotorAddDataConfigEnum, MDDouble>();

        // distance between bearing A and B in system siee (values in m)
        private Dictionary<MotorAddDataConfigEnum, MDDouble> DistBearingAtoBearingB = new Dictionary<MotorAddDataConfigEnum, MDDouble>(); // [A] -> 123.456 / [B] -> 234.567 / ...


		private string flangeKey;
		private string bearingAkey;
		private string bearingBkey;
		private string shaftMaterialKey;
		private string flangeScrewingA, flangeScrewingB;


		internal RotaryMotorAddDataModel()
		{
		}

		protected override void SetParameterShaftOption(MotorAddendumParameterType param)
		{
			// int.Parse throws on non-numeric data, and a number that is not a key of ShaftDbDict
			// makes the lookup throw KeyNotFoundException.
			int firstValue  = int.Parse(param.Data.Value);

			this.PossibleShaftOptions = RotaryMotorAddDataModel.ShaftDbDict[firstValue];
		}

		protected override void SetParameterIPclass(MotorAddendumParameterType param)
		{
			// Column 0 holds shaft codes and column 1 the IP codes at the same index; a table
			// without exactly two columns is ignored and leaves IPClassDict empty.
			if (param.DataTable != null &&  param.DataTable.Length == 2)
			{
				var shaftCon = param.DataTable[0].itemAsInt;
				var ipCode	= param.DataTable[1].itemAsInt;

				for (int i = 0; i < shaftCon.Length; ++i)
				{
					IPClassEnumType ipClass = (IPClassEnumType)ipCode[i];
					// Code 0 assigns the class to both shafts without a sealing ring, and any
					// other code assigns it to all four sealing-ring variants. Dictionary.Add
					// throws if a second row of the same kind repeats these keys.
					if (shaftCon[i] == 0)
					{
						this.IPClassDict.Add(PrivalixMotorShaft.SmoothShaft, ipClass);
						this.IPClassDict.Add(PrivalixMotorShaft.FeatherKeyGroove, ipClass);
					}
					else
					{
						this.IPClassDict.Add(PrivalixMotorShaft.SealingRingSmoothShaft, ipClass);
						this.IPClassDict.Add(PrivalixMotorShaft.SealingRingFeatherKeyGroove, ipClass);
						this.IPClassDict.Add(PrivalixMotorShaft.SealingRingFeatherKeySealingAir, ipClass);
						this.IPClassDict.Add(PrivalixMotorShaft.SealingRingSmoothShaftSealingAir, ipClass);
					}
				}
			}
		}

		protected override void InitializeModel(MotorAddendumType data)
		{
			this.flangeKey						= data.FlangeType;
			this.bearingAkey					= data.BearingAType;
			this.bearingBkey					= data.BearingBType;
			this.shaftMaterialKey				= data.ShaftMaterial;
			this.flangeScrewingA				= data.A_FlangeScrewing;
			this.flangeScrewingB				= data.B_FlangeScrewing;

			// Column 0 holds config keys cast to MotorAddDataConfigEnum and column 1 the distances
			// in metres. A missing parameter leaves the table empty and HasBearingInfo false, and
			// a repeated key makes Add throw.
			var param							= data.Parameter.Where(x=>x.Name == MotorAddendumDataNameType.BearingDistanceAtoShaft).FirstOrDefault();
			if(param != null)
			{
				var key							= param.DataTable[0].itemAsInt;
				var value						= param.DataTable[1].itemAsDouble;

				for(int i=0; i<param.DataTable[0].item.Length; ++i)
				{
					DistBearingAtoShaft.Add((MotorAddDataConfigEnum)key[i], new MDDouble(value[i], new DistanceUnit()));
				}
			}

			param								= data.Parameter.Where(x=>x.Name == MotorAddendumDataNameType.BearingDistanceAtoB).FirstOrDefault();
			if(param != null)
			{
				var key							= param.DataTable[0].itemAsInt;
				var value						= param.DataTable[1].itemAsDouble;

				for(int i=0; i<param.DataTable[0].item.Length; ++i)
				{
					DistBearingAtoBearingB.Add((MotorAddDataConfigEnum)key[i], new MDDouble(value[i], new DistanceUnit()));
				}
			}
		}


		public override MoveStyle MovingStyle
		{
			get
			{
				return MoveStyle.Rotary;
			}
		}


		public string FlangeKey
		{
			get
			{
				return this.flangeKey;
			}
		}


		public MotorFlangeModel GetFlange()
		{
			if(string.IsNullOrEmpty(this.flangeKey))
				return null;

			MotorFlangeModel		res		= null;

			// res stays null when the key is absent from the pool's FlangeModelDict.
			_ = MotorAddendaPoolExtra.Instance.FlangeModelDict.TryGetValue(this.flangeKey, out res);
			return res;
		}

		public PrivalixMotorShaft		PossibleShaftOptions
		{
			get;
			protected set;
		}

		public bool HasSealingRingOption
		{
			get
			{
				// Only the two plain sealing-ring flags are tested: shaft option 2 gives true,
				// while option 1 gives false.
				return ((this.PossibleShaftOptions & PrivalixMotorShaft.SealingRingFeatherKeyGroove).Value != 0 || 
						(this.PossibleShaftOptions & PrivalixMotorShaft.SealingRingSmoothShaft).Value != 0);
			}
		}

		public IPClassEnumType GetIPClass(PrivalixMotorShaft shaft)
		{
			IPClassEnumType result = IPClassEnumType.Unknown;

			this.IPClassDict.TryGetValue(shaft, out result);

			return result;
		}

		public string BearingAKey
		{
			get
			{
				return this.bearingAkey;
			}
		}


		public string BearingBKey
		{
			get
			{
				return this.bearingBkey;
			}
		}


		public bool HasBearingInfo
		{
			get
			{
				return !string.IsNullOrEmpty(this.bearingAkey) &&
						  !string.IsNullOrEmpty(this.bearingBkey) &&
						  this.DistBearingAtoBearingB.Count > 0 &&
						  this.DistBearingAtoShaft.Count > 0;
			}
		}


		public MDDouble GetDistanceBearingAtoShaft (MotorAddDataConfigEnum x)
		{
			MDDouble v = null;
			// Returns null when x has no entry, for example when the addendum had no distance
			// parameter.
			this.DistBearingAtoShaft.TryGetValue (x, out v);

			return v;
		}


		public MDDouble GetDistanceBearingAtoBearingB (MotorAddDataConfigEnum x)
		{
			MDDouble v = null;
			this.DistBearingAtoBearingB.TryGetValue (x, out v);

			return v;
		}


		public string ShaftMaterialKey
		{
			get
			{
				return this.shaftMaterialKey;
			}
		}


		public ShaftMaterialModel GetShaftMaterial()
		{
			if(string.IsNullOrEmpty(this.shaftMaterialKey))
				return null;

			ShaftMaterialModel	res			= null;

			// The material object comes from the pool dictionary, so the diameter copied below is
			// written onto that shared entry and seen by later callers using the same key.
			_ = MotorAddendaPoolExtra.Instance.ShaftMaterialDict.TryGetValue(this.shaftMaterialKey, out res);
			// The stress calculation needs the diameter of the shaft, which the flange gives.
			if (res != null && GetFlange() != null)
				res.ShaftDiameter = GetFlange().ShaftDiameter.Clone();
			return				res;
		}

        public string FlangeScrewingA_Key
        {
			get
            {
				return this.flangeScrewingA;
            }
        }

        public string FlangeScrewingB_Key
        {
			get
            {
				return this.flangeScrewingB;
            }
        }

		public FlangeScrewingModel GetAFlangeScrewing()
        {
			if (string.IsNullOrEmpty(this.flangeScrewingA))
				return null;

			FlangeScrewingModel res = null;

			// Null when the key is empty or absent from FlangeScrewingDict; GetBFlangeScrewing
			// does the same with the B key.
			_ = MotorAddendaPoolExtra.Instance.FlangeScrewingDict.TryGetValue(this.flangeScrewingA, out res);
			return res;
		}

		public FlangeScrewingModel GetBFlangeScrewing()
		{
			if (string.IsNullOrEmpty(this.flangeScrewingB))
				return null;

			FlangeScrewingModel res = null;

			_ = MotorAddendaPoolExtra.Instance.FlangeScrewingDict.TryGetValue(this.flangeScrewingB, out res);
			return res;
		}
	}
}
