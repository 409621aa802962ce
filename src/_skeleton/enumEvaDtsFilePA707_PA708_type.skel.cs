// SKELETON generated from gaps.md: replace with the real class
namespace galneTra
{
	public enum enumEvaDtsFilePA707_PA708_type
	{
		enumEvaDtsFilePA707_PA708_type_Cash,
		enumEvaDtsFilePA707_PA708_type_CL1,
		enumEvaDtsFilePA707_PA708_type_CL2,
		enumEvaDtsFilePA707_PA708_type_TA,
	}
}
