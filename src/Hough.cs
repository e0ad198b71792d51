using System;
using System.Runtime.InteropServices;

// Classe native Hough (32 octets) : transformée de Hough 3-D des plans. Chaque voxel au moins
// égal au seuil vote, pour chaque normale (theta, phi) par pas de 5 degrés, pour la distance
// rho = x cos(theta) sin(phi) + y sin(theta) sin(phi) + z cos(phi) à l'origine.
[StructLayout(LayoutKind.Sequential, Size = 32)]
public unsafe struct Hough
{
    public byte* image;
    public int seuil;
    public int largeur, hauteur, profondeur;
    public int* accumulateur;
}

internal static unsafe partial class Module1
{
    public const int HOUGH_PAS = 5, HOUGH_THETA = 180 / HOUGH_PAS, HOUGH_PHI = 180 / HOUGH_PAS, HOUGH_PLANS = 5;

    private static int HoughDistanceMax(Hough* h)
    {
        return (int)Math.Ceiling(Math.Sqrt((double)h->largeur * h->largeur + (double)h->hauteur * h->hauteur + (double)h->profondeur * h->profondeur));
    }

    // Hough::Hough(seuil, image, largeur, hauteur, profondeur)
    public static Hough* construire(Hough* h, int seuil, byte* image, int largeur, int hauteur, int profondeur)
    {
        h->image = image;
        h->seuil = seuil;
        h->largeur = largeur;
        h->hauteur = hauteur;
        h->profondeur = profondeur;
        h->accumulateur = (int*)malloc((uint)(HOUGH_THETA * HOUGH_PHI * (2 * HoughDistanceMax(h) + 1) * 4));
        return h;
    }

    // Hough::calculer : remplit l'accumulateur et écrit les plans les plus votés sur la sortie
    // standard (angles en degrés, distance en voxels, votes). Theta couvre [0, 180[, phi [0, 180[
    // et rho peut être négatif : la normale, prise au signe près, a y > 0, ou y = 0 et x > 0, ou
    // suit z ; si bien que chaque plan n'a qu'une case (une seule pour phi = 0).
    public static void calculer(Hough* h)
    {
        int dmax = HoughDistanceMax(h), nbRho = 2 * dmax + 1;
        double[] cosT = new double[HOUGH_THETA], sinT = new double[HOUGH_THETA], cosP = new double[HOUGH_PHI], sinP = new double[HOUGH_PHI];
        for (int t = 0; t < HOUGH_THETA; t++) { cosT[t] = Math.Cos(t * HOUGH_PAS * Math.PI / 180); sinT[t] = Math.Sin(t * HOUGH_PAS * Math.PI / 180); }
        for (int p = 0; p < HOUGH_PHI; p++) { cosP[p] = Math.Cos(p * HOUGH_PAS * Math.PI / 180); sinP[p] = Math.Sin(p * HOUGH_PAS * Math.PI / 180); }
        for (int z = 0; z < h->profondeur; z++)
            for (int y = 0; y < h->hauteur; y++)
                for (int x = 0; x < h->largeur; x++)
                {
                    if (h->image[(z * h->hauteur + y) * h->largeur + x] < h->seuil) continue;
                    for (int p = 0; p < HOUGH_PHI; p++)
                        for (int t = 0; t < (p == 0 ? 1 : HOUGH_THETA); t++)
                        {
                            int rho = (int)Math.Round(x * cosT[t] * sinP[p] + y * sinT[t] * sinP[p] + z * cosP[p]);
                            h->accumulateur[(p * HOUGH_THETA + t) * nbRho + rho + dmax]++;
                        }
                }
        int total = HOUGH_THETA * HOUGH_PHI * nbRho;
        bool[] pris = new bool[total];
        Console.WriteLine("Hough : plans les plus votes");
        for (int n = 0; n < HOUGH_PLANS; n++)
        {
            int meilleur = -1;
            for (int i = 0; i < total; i++)
            {
                if (!pris[i] && (meilleur < 0 || h->accumulateur[i] > h->accumulateur[meilleur])) meilleur = i;
            }
            if (h->accumulateur[meilleur] == 0) break;
            pris[meilleur] = true;
            int rho = meilleur % nbRho - dmax, t = meilleur / nbRho % HOUGH_THETA, phi = meilleur / nbRho / HOUGH_THETA;
            Console.WriteLine("theta={0} phi={1} distance={2} votes={3}", t * HOUGH_PAS, phi * HOUGH_PAS, rho, h->accumulateur[meilleur]);
        }
    }

    // Hough::~Hough
    public static void detruire(Hough* h)
    {
        free(h->accumulateur);
        h->accumulateur = null;
    }
}
