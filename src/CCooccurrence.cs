using System;
using System.Runtime.InteropServices;

// Classe native CCooccurrence (104 octets) : matrice de cooccurrence des niveaux de gris
// (quantifiés sur nbndg niveaux) et les 15 mesures de Haralick que l'on en tire.
// Une matrice directionnelle compte les couples (voxel, voxel + d) d'un tampon pour une des 13
// directions ; une matrice « fenêtre » glisse sur le volume et cumule les 13 directions.
[StructLayout(LayoutKind.Sequential, Size = 104)]
public unsafe struct CCooccurrence
{
    public int nbndg;
    public int distance;
    public float* matrice;
    public byte* image;
    public float* caracteristiques;
    public int dimX, dimY, dimZ;
    public int largeur, hauteur, profondeur;
}

internal static unsafe partial class Module1
{
    // Les 13 directions (theta, phi) : phi 0 dans la coupe, 90 selon z, 100 et 120 un pas en z
    // plus le pas de theta dans la coupe.
    private static readonly int[,] directionsHaralick = {
        { 0, 0 }, { 45, 0 }, { 90, 0 }, { 135, 0 }, { 0, 100 }, { 45, 100 }, { 90, 100 }, { 135, 100 },
        { 0, 90 }, { 180, 120 }, { 225, 120 }, { 270, 120 }, { 315, 120 } };

    // Pas (dx, dy, dz) de la direction (theta, phi) à la distance donnée.
    public static void VecteurDirection(int theta, int phi, int distance, out int dx, out int dy, out int dz)
    {
        double angle = theta * Math.PI / 180;
        dx = phi == 90 ? 0 : (int)Math.Round(Math.Cos(angle)) * distance;
        dy = phi == 90 ? 0 : (int)Math.Round(Math.Sin(angle)) * distance;
        dz = phi == 0 ? 0 : distance;
    }

    // CCooccurrence::CCooccurrence(nbndg) : matrice vide.
    public static CCooccurrence* construire(CCooccurrence* m, int nbndg)
    {
        m->nbndg = nbndg;
        m->matrice = (float*)malloc((uint)(nbndg * nbndg * 4));
        m->caracteristiques = (float*)malloc(15 * 4);
        m->image = null;
        return m;
    }

    // CCooccurrence::CCooccurrence(tampon, dimX, dimY, dimZ, distX, distY, theta, phi, nbndg) :
    // matrice de la direction (theta, phi) sur tout le tampon.
    public static CCooccurrence* construire(CCooccurrence* m, byte* tampon, int dimX, int dimY, int dimZ, int distance, int distance2, int theta, int phi, int nbndg)
    {
        construire(m, nbndg);
        int dx, dy, dz;
        VecteurDirection(theta, phi, distance, out dx, out dy, out dz);
        Compter(m, tampon, dimX, dimY, 0, 0, 0, dimX, dimY, dimZ, dx, dy, dz);
        return m;
    }

    // CCooccurrence::CCooccurrence(image, fenX, fenY, fenZ, largeur, hauteur, profondeur, distance,
    // theta, phi, nbndg) : fenêtre glissante sur le volume, remplie par CCooccurrence::remplir.
    public static CCooccurrence* construire(CCooccurrence* m, byte* image, int fenX, int fenY, int fenZ, int largeur, int hauteur, int profondeur, int distance, int theta, int phi, int nbndg)
    {
        construire(m, nbndg);
        m->image = image;
        m->dimX = fenX;
        m->dimY = fenY;
        m->dimZ = fenZ;
        m->largeur = largeur;
        m->hauteur = hauteur;
        m->profondeur = profondeur;
        m->distance = distance;
        return m;
    }

    // Compte les couples (p, p + d) de la boîte [x0, x1[ x [y0, y1[ x [z0, z1[ du volume, dans les
    // deux sens.
    private static void Compter(CCooccurrence* m, byte* volume, int largeur, int hauteur, int x0, int y0, int z0, int x1, int y1, int z1, int dx, int dy, int dz)
    {
        int n = m->nbndg;
        for (int z = z0; z < z1; z++)
        {
            if (z + dz < z0 || z + dz >= z1) continue;
            for (int y = y0; y < y1; y++)
            {
                if (y + dy < y0 || y + dy >= y1) continue;
                for (int x = x0; x < x1; x++)
                {
                    if (x + dx < x0 || x + dx >= x1) continue;
                    int a = volume[(z * hauteur + y) * largeur + x] * n / 256;
                    int b = volume[((z + dz) * hauteur + y + dy) * largeur + x + dx] * n / 256;
                    m->matrice[a * n + b] += 1;
                    m->matrice[b * n + a] += 1;
                }
            }
        }
    }

    // CCooccurrence::reset
    public static void reset(CCooccurrence* m)
    {
        for (int i = 0; i < m->nbndg * m->nbndg; i++)
        {
            m->matrice[i] = 0;
        }
    }

    // CCooccurrence::remplir(x, y, z) : les 13 directions sur la fenêtre centrée au voxel,
    // coupée aux bords du volume.
    public static void remplir(CCooccurrence* m, int x, int y, int z)
    {
        int x0 = Math.Max(0, x - m->dimX / 2), y0 = Math.Max(0, y - m->dimY / 2), z0 = Math.Max(0, z - m->dimZ / 2);
        int x1 = Math.Min(m->largeur, x0 + m->dimX), y1 = Math.Min(m->hauteur, y0 + m->dimY), z1 = Math.Min(m->profondeur, z0 + m->dimZ);
        for (int d = 0; d < 13; d++)
        {
            int dx, dy, dz;
            VecteurDirection(directionsHaralick[d, 0], directionsHaralick[d, 1], m->distance, out dx, out dy, out dz);
            Compter(m, m->image, m->largeur, m->hauteur, x0, y0, z0, x1, y1, z1, dx, dy, dz);
        }
    }

    // CCooccurrence::ajouter
    public static void ajouter(CCooccurrence* m, CCooccurrence* autre)
    {
        for (int i = 0; i < m->nbndg * m->nbndg; i++)
        {
            m->matrice[i] += autre->matrice[i];
        }
    }

    // CCooccurrence::moyenne
    public static void moyenne(CCooccurrence* m, int nombre)
    {
        for (int i = 0; i < m->nbndg * m->nbndg; i++)
        {
            m->matrice[i] /= nombre;
        }
    }

    private static double PLogP(double p)
    {
        return p > 0 ? -p * Math.Log(p) : 0;
    }

    // CCooccurrence::calculerCaracteristiques : mesures de Haralick de la matrice normalisée.
    public static void calculerCaracteristiques(CCooccurrence* m)
    {
        int n = m->nbndg;
        float* c = m->caracteristiques;
        double total = 0;
        for (int i = 0; i < n * n; i++)
        {
            total += m->matrice[i];
        }
        for (int k = 0; k < 15; k++)
        {
            c[k] = 0;
        }
        if (total == 0)
        {
            return;
        }
        double[] px = new double[n], somme = new double[2 * n], difference = new double[n];
        double moyenne = 0, asm = 0, contraste = 0, dissimilarite = 0, entropie = 0, homogeneite = 0, maxp = 0;
        for (int i = 0; i < n; i++)
        {
            for (int j = 0; j < n; j++)
            {
                double p = m->matrice[i * n + j] / total;
                px[i] += p;
                somme[i + j] += p;
                difference[Math.Abs(i - j)] += p;
                moyenne += i * p;
                asm += p * p;
                contraste += (i - j) * (i - j) * p;
                dissimilarite += Math.Abs(i - j) * p;
                entropie += PLogP(p);
                homogeneite += p / (1 + (i - j) * (i - j));
                maxp = Math.Max(maxp, p);
            }
        }
        double variance = 0, covariance = 0, hx = 0, hxy1 = 0;
        for (int i = 0; i < n; i++)
        {
            hx += PLogP(px[i]);
            for (int j = 0; j < n; j++)
            {
                double p = m->matrice[i * n + j] / total;
                variance += (i - moyenne) * (i - moyenne) * p;
                covariance += (i - moyenne) * (j - moyenne) * p;
                if (p > 0)
                {
                    hxy1 -= p * Math.Log(px[i] * px[j]);
                }
            }
        }
        double sommeMoyenne = 0, sommeEntropie = 0, sommeVariance = 0, diffMoyenne = 0, diffEntropie = 0, diffVariance = 0;
        for (int k = 0; k < 2 * n; k++)
        {
            sommeMoyenne += k * somme[k];
            sommeEntropie += PLogP(somme[k]);
        }
        for (int k = 0; k < 2 * n; k++)
        {
            sommeVariance += (k - sommeMoyenne) * (k - sommeMoyenne) * somme[k];
        }
        for (int k = 0; k < n; k++)
        {
            diffMoyenne += k * difference[k];
            diffEntropie += PLogP(difference[k]);
        }
        for (int k = 0; k < n; k++)
        {
            diffVariance += (k - diffMoyenne) * (k - diffMoyenne) * difference[k];
        }
        c[0] = hx > 0 ? (float)((entropie - hxy1) / hx) : 0;
        c[1] = (float)sommeVariance;
        c[2] = (float)diffEntropie;
        c[3] = (float)sommeEntropie;
        c[4] = (float)sommeMoyenne;
        c[5] = (float)contraste;
        c[6] = (float)dissimilarite;
        c[7] = (float)entropie;
        c[8] = variance > 0 ? (float)(covariance / variance) : 0;
        c[9] = (float)asm;
        c[10] = (float)moyenne;
        c[11] = (float)homogeneite;
        c[12] = (float)variance;
        c[13] = (float)diffVariance;
        c[14] = (float)maxp;
    }

    // CCooccurrence::getCaracteristiques : les 15 mesures dans les cases 0..14 du vecteur.
    public static void getCaracteristiques(CCooccurrence* m, Cvecto* vecteur)
    {
        for (int k = 0; k < 15; k++)
        {
            vecteur->valeurs[k] = m->caracteristiques[k];
        }
    }

    // CCooccurrence::~CCooccurrence
    public static void detruire(CCooccurrence* m)
    {
        free(m->matrice);
        free(m->caracteristiques);
        m->matrice = null;
        m->caracteristiques = null;
    }

    // CCooccurrence::`scalar deleting destructor'
    public static void supprimer(CCooccurrence* m, uint options)
    {
        detruire(m);
        if ((options & 1) != 0)
        {
            delete(m);
        }
    }
}
