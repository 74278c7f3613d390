/*
 * Declares only one enum of three text case choices.
 */
using UnityEngine;
namespace Localization
{
	//multi-language support system


	public enum TextTransformation //enum of text transformation type
	{
		/// <summary>
		/// First member, so value zero and the enum's default.
		/// </summary>
		AsIs,
		ToLower,
		ToUpper
	}
}
