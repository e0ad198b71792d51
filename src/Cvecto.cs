using System.Runtime.InteropServices;

// Classe native Cvecto (92 octets) : vecteur de 23 caractéristiques.
// 0..14 : mesures de Haralick (0 mesure de corrélation, 1 variance des sommes, 2 entropie des
// différences, 3 entropie des sommes, 4 moyenne des sommes, 5 contraste, 6 contraste de texture,
// 7 entropie, 8 corrélation, 9 second moment angulaire, 10 moyenne, 11 homogénéité,
// 12 variance, 13 variance des différences, 14 probabilité maximale) ;
// 15..18 : composantes connexes (quantité, compacité moyenne, compacité variance, volume moyen) ;
// 19 : contraste ; 20..22 : rose des directions (moyenne, direction du maximum, coefficient de
// direction).
[StructLayout(LayoutKind.Sequential, Size = 92)]
public unsafe struct Cvecto
{
    public const int QUANTITE = 15, CONTRASTE = 19, ROSE = 20;
    public fixed float valeurs[23];
}

internal static unsafe partial class Module1
{
    // Cvecto::Cvecto
    public static Cvecto* construire(Cvecto* vecteur)
    {
        for (int i = 0; i < 23; i++)
        {
            vecteur->valeurs[i] = 0;
        }
        return vecteur;
    }

    // Cvecto::`scalar deleting destructor'
    public static void supprimer(Cvecto* vecteur, uint options)
    {
        if ((options & 1) != 0)
        {
            delete(vecteur);
        }
    }

    // Cvecto::setTextureContraste
    public static void setTextureContraste(Cvecto* vecteur, float valeur) { vecteur->valeurs[6] = valeur; }

    // Cvecto::setEntropie
    public static void setEntropie(Cvecto* vecteur, float valeur) { vecteur->valeurs[7] = valeur; }

    // Cvecto::setCorrelation
    public static void setCorrelation(Cvecto* vecteur, float valeur) { vecteur->valeurs[8] = valeur; }

    // Cvecto::setAngularSecondMoment
    public static void setAngularSecondMoment(Cvecto* vecteur, float valeur) { vecteur->valeurs[9] = valeur; }

    // Cvecto::setAverage
    public static void setAverage(Cvecto* vecteur, float valeur) { vecteur->valeurs[10] = valeur; }

    // Cvecto::setHomogeneite
    public static void setHomogeneite(Cvecto* vecteur, float valeur) { vecteur->valeurs[11] = valeur; }

    // Cvecto::setVariance
    public static void setVariance(Cvecto* vecteur, float valeur) { vecteur->valeurs[12] = valeur; }

    // Cvecto::getVariance
    public static float getVariance(Cvecto* vecteur) { return vecteur->valeurs[12]; }

    // Cvecto::setDiffVariance
    public static void setDiffVariance(Cvecto* vecteur, float valeur) { vecteur->valeurs[13] = valeur; }

    // Cvecto::getDiffVariance
    public static float getDiffVariance(Cvecto* vecteur) { return vecteur->valeurs[13]; }

    // Cvecto::setMaxp
    public static void setMaxp(Cvecto* vecteur, float valeur) { vecteur->valeurs[14] = valeur; }
}
