/*
 * The pictogram of each pad of the boards, kept apart from the drawing code so the sound boards
 * can be built without WPF.
 */
using System.Collections.Generic;

namespace VoiceLab
{
  public static partial class Icons
  {
    // Nom du picto posé sur le pad n° index de la planche.
    public static string For(string board, int index)
    {
      // The board string is split on single spaces on every call, and the index is zero-based. For
      // example, board "Alarmes et klaxons" with index 0 gives "camion", and index 5 gives
      // "gyrophare". An unknown board title throws KeyNotFoundException. A negative index, or one
      // past the end of that board's list, throws IndexOutOfRangeException. The title must match
      // the Pack key exactly, accents and case included.
      return Pack[board].Split(' ')[index];
    }

    /// <summary>
    /// Maps each board title to a space-separated list of icon names. The position in the list is
    /// the pad index used by For. A name may repeat, as "gyrophare" does four times in a row, and a
    /// name missing from Art is drawn as the note by Draw. Lookups use the default case-sensitive
    /// string comparison, so callers must pass the title exactly, accents included.
    /// </summary>
    private static readonly Dictionary<string, string> Pack = new Dictionary<string, string>
    {
      { "Alarmes et klaxons", "camion voiture bateau corne gyrophare gyrophare gyrophare gyrophare nucleaire reveil cloche cloche telephone mobile telephone fumee attention buzzer croix train voiture" },
      { "Jeux rétro", "piece saut grenouille bonus coeur coeurbrise pierre drapeau fusee explosion manette coche croix portail coffre cle etoile sablier eclair chaussure dragon" },
      { "Armes et explosions", "bombe volcan pistolet balles cible oeil canon balle balles pistolet avionbombe artifice petard epees epee arc bouclier poing main flamme grenade" },
      { "Dessin animé", "saut ressort banane echelle bouchon bulles marteau etoiles chaussure stop nuage wc tas biere levres pomme gobelet canard ampoule parachute bouche" },
      { "Réactions", "tambour trompette bravo foule triste poucebas rire crane insecte oeil rideau pouce argent baguette tambour cymbale vinyle censure dodo levres sifflet" },
      { "Animaux", "chat chat chien chien loup vache mouton mouton cochon canard coq coq oiseau hibou horloge oiseau grenouille abeille insecte serpent lion" },
      { "Science-fiction", "laser laser laser sabre portail fusee galaxie ecran ondes porte robot pile ovni bouclier ondes prise ecran pile disquette telephone trounoir" },
      { "Horreur", "porte coeur couteau crane loup fantome vent cercueil orgue chaine chaussure chut orage corde scie tronco boite goutte araignee bougie masque" },
      { "Quotidien et nature", "toctoc maison verre clavier souris photo horloge wc pluie vague camp cle moto bolide helico avion train velo microonde papier zip" },
      { "Percussions", "tambour tambour cymbale cymbale tambour tambour cymbale bravo cloche cloche maracas maracas tambour tambour gong tambour xylophone vinyle mobile ondes" },
      { "Instruments", "piano guitare guitare guitare violon violon trompette trompette flute flute harpe xylophone orgue accordeon accordeon accordeon guitare piano ondes ondes" },
      { "Sport et télé", "ballon gong corne batte basket basket tennis quille drapeau horloge tele tele buzzer roue sablier jackpot bravo insecte tele ecran" },
      { "Cuisine et maison", "poele bulles bouilloire reveil grillepain gobelet couteau verre canette glacons goutte aspirateur machine perceuse marteau scie vent ampoule cle robinet" },
      { "Fêtes et soirées", "bouchon sifflet ballon ballon corne artifice horloge etoiles verre bougie danse cloche trompette roue tambour sifflet foule reveil bravo etoile" },
      { "Magie et fantaisie", "baguette flamme neige eclair coeur potion crane portail fee cristal trounoir nuage grenouille etoiles livre dragon masque epee bouclier coffre" },
      { "Mélodies", "partition soleil lettre cloche lune fleurfanee bague orgue cheval danse sapin bonnet gateau drapeau couronne coupe triste berceau etoile tele dromadaire" }
    };
  }
}
