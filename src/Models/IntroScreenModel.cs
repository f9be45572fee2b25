/*
 * Holds one intro screen's title and image text; both must be set when it is created.
 */
namespace Solsavex.Models;

public class IntroScreenModel
{
    public required string IntroTitle { get; set; }

    public required string IntroImage { get; set; }

}
