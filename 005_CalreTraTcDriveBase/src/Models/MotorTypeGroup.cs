/*
 * Group for one motor type fixed at construction; a motor is compatible only when its MotorType
 * equals that type.
 */
namespace CalreTra.TcDriveBase.Models
{
	public class MotorTypeGroup : BaseMotorTypeGroup
	{
		public MotorTypeGroup(MotorTypeDefinition typ)
		{
			this.MotorType		= typ;
		}

		
		public MotorTypeDefinition	MotorType
		{
			get;
			private set;
		}


		public override bool IsCompatibleMotorType(MotorAddDataModel mot)
		{
			return (mot.MotorType == this.MotorType);
		}
	}
}
