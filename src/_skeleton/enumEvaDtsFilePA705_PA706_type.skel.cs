// SKELETON generated from gaps.md: replace with the real class
namespace galneTra
{
	public enum enumEvaDtsFilePA705_PA706_type
	{
		enumEvaDtsFilePA705_PA706_type_Cash,
		enumEvaDtsFilePA705_PA706_type_CL1,
		enumEvaDtsFilePA705_PA706_type_CL2,
		enumEvaDtsFilePA705_PA706_type_TA,
	}
}
