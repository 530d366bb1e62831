/*
 * Collects, per motor type and for combined rotary, translatory and bearing-information groups,
 * the union of the options offered by the motor definitions fed in. AddMotor routes each
 * definition into its per-type MotorTypeGroup, which is created the first time that type is seen.
 * It also routes the definition into one or two static combined groups. AddMotorDefinition then
 * merges the vendor/series/size paths, the cooling and hygienic sets, the feedback, brake and
 * shaft flags, and the voltage-class flags. The static getters read MotorAddendaPoolExtra.Instance
 * before returning, so that instance is evaluated before any group is handed out.
 */
namespace CalreTra.TcDriveBase.Models
{
	using Privalix.TcDriveCommon.Collections;
	using Privalix.TcDriveCommon.Helper;
	using Privalix.TcDriveCommon.Unit;
	using CalreTra.TcDriveBase.Helper;
	using System;
	using System.Collections.Generic;

	public abstract class BaseMotorTypeGroup
	{
		private readonly TreeSortedSet<string>				vendorSeriesSizeTree				= new TreeSortedSet<string>();

		private readonly HashSet<MotorCoolingDefEnum>		possibleCoolingDefinitions			= new HashSet<MotorCoolingDefEnum>();

		private readonly HashSet<HygienicDesignEnum>		possibleHygienicDefinitions			= new HashSet<HygienicDesignEnum>();

		private PrivalixMotorShaft							possibleShaftDefinitions			= PrivalixMotorShaft.Unknown;

		private FeedbackDict.FeedbackEnum					possibleFeedbacks					;
		private BrakeDefEnum								possibleBrakeOptions				;

		private bool										hasExtraLowVoltage					;
		private bool										hasLowVoltage						;

		/// <summary>
		/// Maps each motor type to its single per-type group; only AddMotor adds entries.
		/// </summary>
		private static readonly Dictionary2Way<MotorTypeDefinition, MotorTypeGroup>		motorTypeInstances			= new Dictionary2Way<MotorTypeDefinition, MotorTypeGroup>();

		private static readonly CombinedMotorTypeGroup	rotaryMotorGroup						= new CombinedMotorTypeGroup();

		private static readonly CombinedMotorTypeGroup	rotaryMotorWithBearingInformationGroup	= new CombinedMotorTypeGroup();

		private static readonly CombinedMotorTypeGroup	translatoryMotorGroup					= new CombinedMotorTypeGroup();


		protected BaseMotorTypeGroup()
		{
		}


		public abstract bool IsCompatibleMotorType(MotorAddDataModel mot);


		public virtual void AddMotorDefinition(MotorAddDataModel mot)
		{
			// Vendor, then series, then size are inserted as one inheritance path per motor
			// definition.
			var inheritanceList = new List<string>()
			{
				mot.Vendor,
				mot.SeriesType,
				mot.SizeType
			};
			this.vendorSeriesSizeTree.InsertInheritanceList(inheritanceList);

			this.possibleCoolingDefinitions.Add(mot.Cooling);
			this.possibleHygienicDefinitions.Add(mot.HygienicDesign);

			// Flag values are OR-combined, so the group offers every feedback that any added motor
			// offers.
			this.possibleFeedbacks |= mot.PossibleFeedbacks;

			// The field is null until the first motor assigns it; later motors are OR-combined
			// into it.
			if (this.possibleBrakeOptions == null)
				this.possibleBrakeOptions = mot.BrakeOptions;
			else
				this.possibleBrakeOptions = this.possibleBrakeOptions | mot.BrakeOptions;

			if (mot is RotaryMotorAddDataModel)
			{
				var rotaryMot = mot as RotaryMotorAddDataModel;
				this.possibleShaftDefinitions = this.possibleShaftDefinitions | rotaryMot.PossibleShaftOptions;
			}

			// A value of -1 means no voltage is known, and such motors leave both voltage flags
			// unchanged. A model without brake is read first. A motor with brake prefers its brake
			// model and falls back to the brake-less one.
			double nominalVoltage = -1.0;
			if (mot is IHasPmsmMotorModelWithoutBrake)
			{	
				nominalVoltage = (mot as IHasPmsmMotorModelWithoutBrake).PmsmMotorModel.NomRmsUmain.ValueInSI;
			}
			else if (mot is IHasPmsmMotorModelWithBrake)
			{
				var motWithBrake = mot as IHasPmsmMotorModelWithBrake;
				if (motWithBrake.PmsmMotorModelWithBrake != null)
					nominalVoltage = motWithBrake.PmsmMotorModelWithBrake.NomRmsUmain.ValueInSI;
				else if (motWithBrake.PmsmMotorModelWithoutBrake != null)
					nominalVoltage = motWithBrake.PmsmMotorModelWithoutBrake.NomRmsUmain.ValueInSI;
			}
			else if (mot.MotorType == MotorTypeDefinition.UNDEFINED_VIRTUAL_MOTOR_TYPE)
			{
				// use Amotec 8000-xxx motors as reference
				nominalVoltage = 48.0 / Math.Sqrt(2);
			}

			// Both flags can only switch on, never off. Example: the virtual motor gives 48/√2 ≈
			// 33.9, which is below 50/√2 ≈ 35.4, so only hasExtraLowVoltage is set. A voltage
			// exactly at the threshold sets neither flag.
			if (nominalVoltage > 0.0)
			{
				this.hasExtraLowVoltage |= nominalVoltage < 50.0 / Math.Sqrt(2);
				this.hasLowVoltage |= nominalVoltage > 50.0 / Math.Sqrt(2);
			}
		}


		public static CombinedMotorTypeGroup RotaryMotorGroup
		{
			get
			{
				// The value is discarded; the read only forces MotorAddendaPoolExtra.Instance to
				// be evaluated before the group is returned.
				var init = MotorAddendaPoolExtra.Instance;
				return rotaryMotorGroup;
			}
		}


		public static CombinedMotorTypeGroup RotaryMotorWithBearingInformationGroup
		{
			get
			{
				var init = MotorAddendaPoolExtra.Instance;
				return rotaryMotorWithBearingInformationGroup;
			}
		}


		public static CombinedMotorTypeGroup TranslatoryMotorGroup
		{
			get
			{
				var init = MotorAddendaPoolExtra.Instance;
				return translatoryMotorGroup;
			}
		}


		internal static void AddMotor(MotorAddDataModel mot)
		{
			MotorTypeGroup group	= null;

			// The group is created on the first motor of this type and reused for later ones.
			if (!motorTypeInstances.TryGetValue (mot.MotorType, out group))
			{
				group						= new MotorTypeGroup (mot.MotorType);
				motorTypeInstances.Add (mot.MotorType, group);
			}

			group.AddMotorDefinition (mot);

			// Every move style other than Linear counts as rotary, and only rotary motors whose
			// HasBearingInfo is true also join the bearing group.
			if (mot.MovingStyle == MoveStyle.Linear)
			{
				translatoryMotorGroup.AddMotorDefinition(mot);
			}
			else
			{
				rotaryMotorGroup.AddMotorDefinition(mot);

				if (mot is RotaryMotorAddDataModel rotMot && rotMot.HasBearingInfo)
				{
					rotaryMotorWithBearingInformationGroup.AddMotorDefinition(rotMot);
				}
			}
		}


		public static MotorTypeGroup GetMotorGroup(MotorTypeDefinition typ)
		{
			// Evaluates the pool instance first, as the static group getters do, before the
			// lookup.
			var init = MotorAddendaPoolExtra.Instance;

			return motorTypeInstances[typ];
		}


		public TreeSortedSet<string> VendorSeriesSizeTree
		{
			get
			{
				return this.vendorSeriesSizeTree;
			}
		}
		
		public HashSet<MotorCoolingDefEnum> PossibleCoolingDefinitions
		{
			get
			{
				return this.possibleCoolingDefinitions;
			}
		}
		
		public HashSet<HygienicDesignEnum> PossibleHygienicDefinitions
		{
			get
			{
				return this.possibleHygienicDefinitions;
			}
		}

		public PrivalixMotorShaft PossibleShaftDefinitions
		{
			get
			{
				return this.possibleShaftDefinitions;
			}
		}

		public FeedbackDict.FeedbackEnum PossibleFeedbacks
		{
			get
			{
				return this.possibleFeedbacks;
			}
		}

		public BrakeDefEnum PossibleBrakeOptions
		{
			get
			{
				return this.possibleBrakeOptions;
			}
		}

		public bool HasExtraLowVoltage
		{
			get
			{
				return this.hasExtraLowVoltage;
			}
		}

		public bool HasLowVoltage
		{
			get
			{
				return this.hasLowVoltage;
			}
		}
	}
}
