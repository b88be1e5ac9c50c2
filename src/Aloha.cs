/*
 * Declares the delegate type for handlers that receive a telephone-number string.
 */
namespace valtavex
{
    delegate void AlohaEventHandler(string telNumber);
}
