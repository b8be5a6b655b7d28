// BaslerHttpPageRetriever.cs imports BaslerUnitDriver.Exceptions, but uses none of its types; the
// namespace is declared here (empty) so that the import resolves.
namespace BaslerUnitDriver.Exceptions
{
}
