/*
 * Sorts boxes into three kinds: Profibus, EtherCAT or others.
 */
namespace Tc2AIWrapper
{
	public enum BoxSortEnum
	{
		others,
		Profibus,
		EtherCAT
	}

}
