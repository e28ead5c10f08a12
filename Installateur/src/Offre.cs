/*
 * Holds the display name and the content summary as compile-time string constants.
 */
namespace Installateur
{
    internal static class Offre
    {
        // Le nom d'affichage, dans Programmes et fonctionnalités.
        public const string Nom = "Voice Lab Gratuit";
        public const string Contenu = "10 voix, 63 sons.";
    }
}
