// Stand-in for the maker's Farsight library (not served): the signed answer to the game module's
// feature challenge, with the feature words the signature covers.
namespace Farsight;

public sealed record CodeChallengeResult(string SignatureBase64, uint[] FeatureBits);
