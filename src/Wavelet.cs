using System;
using System.IO;
using System.Runtime.InteropServices;

// Classe native Wavelet (96 octets) : décomposition en ondelettes 3-D d'un volume, rangée à la
// manière de Mallat dans un volume de coefficients : à chaque niveau, la boîte de l'approximation
// est filtrée selon x, y et z puis remplacée par ses 8 sous-bandes (l'approximation dans le coin
// d'origine). À l'octet 44, l'adresse du filtre passe-bas que rend lireFiltre.
[StructLayout(LayoutKind.Explicit, Size = 96)]
public unsafe struct Wavelet
{
    [FieldOffset(0)] public byte* image;
    [FieldOffset(8)] public float* coefficients;
    [FieldOffset(16)] public sbyte* type;
    [FieldOffset(24)] public int largeur;
    [FieldOffset(28)] public int hauteur;
    [FieldOffset(32)] public int profondeur;
    [FieldOffset(36)] public int nbNiveaux;
    [FieldOffset(40)] public int tailleFiltre;
    [FieldOffset(44)] public int filtre;
    [FieldOffset(48)] public int filtreHaut;
    [FieldOffset(52)] public int fenX;
    [FieldOffset(56)] public int fenY;
    [FieldOffset(60)] public int fenZ;
}

internal static unsafe partial class Module1
{
    // Fichier des filtres, dans le dossier du volume : une ligne par ondelette, son nom puis les
    // coefficients de son filtre passe-bas.
    public const string FICHIER_ONDELETTES = "ondelettes.txt";

    // Wavelet::Wavelet(image, largeur, hauteur, profondeur, type)
    public static Wavelet* construire(Wavelet* w, byte* image, int largeur, int hauteur, int profondeur, string type)
    {
        int n = largeur * hauteur * profondeur;
        w->image = image;
        w->largeur = largeur;
        w->hauteur = hauteur;
        w->profondeur = profondeur;
        w->nbNiveaux = 0;
        w->coefficients = (float*)malloc((uint)(n * 4));
        for (int i = 0; i < n; i++)
        {
            w->coefficients[i] = image[i];
        }
        w->type = (sbyte*)malloc((uint)type.Length + 1);
        for (int i = 0; i < type.Length; i++)
        {
            w->type[i] = (sbyte)type[i];
        }
        w->fenX = w->fenY = w->fenZ = 1;
        return w;
    }

    // Wavelet::lireFiltre(chemin) : le filtre passe-bas du type de l'ondelette.
    public static float* lireFiltre(Wavelet* w, string chemin)
    {
        string type = new string(w->type);
        foreach (string ligne in File.ReadAllLines(Path.Combine(chemin, FICHIER_ONDELETTES)))
        {
            string[] mots = ligne.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (mots.Length > 1 && mots[0] == type)
            {
                float* filtre = (float*)malloc((uint)(4 * (mots.Length - 1)));
                for (int k = 1; k < mots.Length; k++)
                {
                    filtre[k - 1] = float.Parse(mots[k], System.Globalization.CultureInfo.InvariantCulture);
                }
                w->tailleFiltre = mots.Length - 1;
                return filtre;
            }
        }
        throw new InvalidDataException("ondelette " + type + " absente de " + FICHIER_ONDELETTES);
    }

    // Wavelet::bancDeFiltres : le passe-haut miroir du passe-bas, g[k] = (-1)^k h[L-1-k].
    public static void bancDeFiltres(Wavelet* w)
    {
        int l = w->tailleFiltre;
        float* bas = (float*)w->filtre;
        float* haut = (float*)malloc((uint)(4 * l));
        for (int k = 0; k < l; k++)
        {
            haut[k] = (k % 2 == 0 ? 1 : -1) * bas[l - 1 - k];
        }
        w->filtreHaut = (int)haut;
    }

    // Filtre et sous-échantillonne la boîte [x0, x0+nx[ x ... selon un axe (0 x, 1 y, 2 z) :
    // la moitié basse reçoit l'approximation, la moitié haute le détail (bords périodiques).
    private static void FiltrerAxe(Wavelet* w, int x0, int y0, int z0, int nx, int ny, int nz, int axe)
    {
        int[] taille = { nx, ny, nz };
        int longueur = taille[axe];
        int pas = axe == 0 ? 1 : axe == 1 ? w->largeur : w->largeur * w->hauteur;
        float* bas = (float*)w->filtre, haut = (float*)w->filtreHaut;
        float[] ligne = new float[longueur];
        // Un début de ligne par point de la face où la coordonnée de l'axe vaut 0.
        for (int c = 0; c < (axe == 2 ? 1 : nz); c++)
        {
            for (int b = 0; b < (axe == 1 ? 1 : ny); b++)
            {
                for (int a = 0; a < (axe == 0 ? 1 : nx); a++)
                {
                    float* debut = w->coefficients + ((z0 + c) * w->hauteur + y0 + b) * w->largeur + x0 + a;
                    for (int i = 0; i < longueur; i++)
                    {
                        ligne[i] = debut[i * pas];
                    }
                    for (int i = 0; i < longueur / 2; i++)
                    {
                        float approximation = 0, detail = 0;
                        for (int k = 0; k < w->tailleFiltre; k++)
                        {
                            float valeur = ligne[(2 * i + k) % longueur];
                            approximation += bas[k] * valeur;
                            detail += haut[k] * valeur;
                        }
                        debut[i * pas] = approximation;
                        debut[(i + longueur / 2) * pas] = detail;
                    }
                }
            }
        }
    }

    private static void DecomposerBoite(Wavelet* w, int x0, int y0, int z0, int nx, int ny, int nz)
    {
        FiltrerAxe(w, x0, y0, z0, nx, ny, nz, 0);
        FiltrerAxe(w, x0, y0, z0, nx, ny, nz, 1);
        FiltrerAxe(w, x0, y0, z0, nx, ny, nz, 2);
    }

    // Wavelet::decomposer(n) : n niveaux, chacun sur l'approximation du précédent.
    public static void decomposer(Wavelet* w, int niveaux)
    {
        for (int j = 0; j < niveaux && (w->largeur >> j) >= 2 && (w->hauteur >> j) >= 2 && (w->profondeur >> j) >= 2; j++)
        {
            DecomposerBoite(w, 0, 0, 0, w->largeur >> j, w->hauteur >> j, w->profondeur >> j);
            w->nbNiveaux = j + 1;
        }
    }

    // Wavelet::decomposerComplet(n) : n niveaux, chacun sur toutes les sous-bandes du précédent.
    public static void decomposerComplet(Wavelet* w, int niveaux)
    {
        for (int j = 0; j < niveaux && (w->largeur >> j) >= 2 && (w->hauteur >> j) >= 2 && (w->profondeur >> j) >= 2; j++)
        {
            int nx = w->largeur >> j, ny = w->hauteur >> j, nz = w->profondeur >> j;
            for (int c = 0; c < 1 << j; c++)
                for (int b = 0; b < 1 << j; b++)
                    for (int a = 0; a < 1 << j; a++)
                        DecomposerBoite(w, a * nx, b * ny, c * nz, nx, ny, nz);
            w->nbNiveaux = j + 1;
        }
    }

    // Wavelet::setFenetre
    public static void setFenetre(Wavelet* w, int fenX, int fenY, int fenZ)
    {
        w->fenX = fenX;
        w->fenY = fenY;
        w->fenZ = fenZ;
    }

    // Wavelet::~Wavelet
    public static void detruire(Wavelet* w)
    {
        free(w->coefficients);
        free(w->type);
        free((void*)w->filtre);
        free((void*)w->filtreHaut);
        w->coefficients = null;
        w->type = null;
        w->filtre = 0;
        w->filtreHaut = 0;
    }
}
