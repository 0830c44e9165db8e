/*
 * Contract for components that hold an OptionDataList through a read-write property.
 */
namespace MaterialUI
{
	public interface IOptionDataListContainer
	{

		OptionDataList optionDataList { get; set; }

	}
}
