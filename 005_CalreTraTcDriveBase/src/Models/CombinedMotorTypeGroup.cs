/*
 * Groups that span several motor types. Each added definition is merged through the base class and
 * its type is recorded, and a motor is compatible exactly when its type is in that recorded set.
 */
namespace CalreTra.TcDriveBase.Models
{
	using System.Collections.Generic;
	using System.Linq;

	public class CombinedMotorTypeGroup : BaseMotorTypeGroup
	{
		private HashSet<MotorTypeDefinition>		possibleMotorTypes = new HashSet<MotorTypeDefinition>();


		public override void AddMotorDefinition(MotorAddDataModel mot)
		{
			base.AddMotorDefinition(mot);

			this.possibleMotorTypes.Add(mot.MotorType);
		}


		public List<string> GetPossibleMotorTypeNames()
		{
			List<string> typeNames				= new List<string>();

			// Names come out in HashSet enumeration order, which is not sorted.
			foreach(var t in this.possibleMotorTypes)
			{
				typeNames.Add(MotorAddDataModel.MotorTypeTranslation[t]);
			}

			return						typeNames;
		}


		public override bool IsCompatibleMotorType(MotorAddDataModel mot)
		{
			return this.possibleMotorTypes.Contains(mot.MotorType);
		}
	}

	public class DriveGroupMotorTypeGroup : CombinedMotorTypeGroup
	{

	}
}
