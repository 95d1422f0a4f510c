/*
 * The three horizontal alignments a text control can take.
 */
using Newtonsoft.Json.Linq;

namespace CymeNex.Database
{
	public enum TextAlignment
	{
		Left,
		Right,
		Center,
	}
}
