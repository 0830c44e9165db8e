/*
 * Validator contract bound to a MaterialInputField through Init and asked whether its text is
 * valid.
 */
namespace MaterialUI
{
	public interface ITextValidator
	{

		void Init(MaterialInputField materialInputField);

		bool IsTextValid();

	}
}
