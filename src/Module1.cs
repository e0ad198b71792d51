using System;
using System.Runtime.InteropServices;

// Module natif du programme : partie C runtime (malloc, free, new, delete, exit, sin, cos, fread).
// Les pointeurs sont rangés dans des int par les appelants : chaque bloc donné ici vient d'une
// seule région réservée sous 2 Go, découpée en blocs et rendue à la réutilisation par free/delete.
internal static unsafe partial class Module1
{
    private const int PROT_READ = 1, PROT_WRITE = 2;
    private const int MAP_PRIVATE = 2, MAP_ANONYMOUS = 0x20, MAP_NORESERVE = 0x4000;
    private const long LIMITE = 0x80000000L;
    // Entête d'un bloc : sa taille (entête compris) puis le bloc libre suivant.
    private const long ENTETE = 16;

    private static readonly object verrou = new object();
    private static long debutTas, finTas, sommet;
    private static long* listeLibre;

    [DllImport("libc", EntryPoint = "mmap")]
    private static extern IntPtr mmap(IntPtr adresse, UIntPtr taille, int protection, int options, int fd, IntPtr decalage);

    [DllImport("libc", EntryPoint = "fread")]
    private static extern UIntPtr fread_c(void* tampon, UIntPtr taille, UIntPtr nombre, _iobuf* fichier);

    [DllImport("libc")]
    public static extern _iobuf* fopen(sbyte* nom, string mode);

    [DllImport("libc")]
    public static extern int fclose(_iobuf* fichier);

    [DllImport("libm.so.6", EntryPoint = "sinf")]
    public static extern float sin(float x);

    [DllImport("libm.so.6", EntryPoint = "cosf")]
    public static extern float cos(float x);

    // Réserve la région : 1,5 Go à 0x10000000, sinon 1 Go à 0x40000000 ; elle doit finir sous 2 Go.
    private static void ReserverTas()
    {
        long[,] essais = { { 0x10000000L, 0x60000000L }, { 0x40000000L, 0x40000000L } };
        for (int i = 0; i < essais.GetLength(0); i++)
        {
            long voulu = essais[i, 0], taille = essais[i, 1];
            long obtenu = (long)mmap((IntPtr)voulu, (UIntPtr)(ulong)taille, PROT_READ | PROT_WRITE,
                MAP_PRIVATE | MAP_ANONYMOUS | MAP_NORESERVE, -1, IntPtr.Zero);
            if (obtenu != -1 && obtenu > 0 && obtenu + taille <= LIMITE)
            {
                debutTas = obtenu;
                sommet = obtenu;
                finTas = obtenu + taille;
                return;
            }
        }
        throw new OutOfMemoryException("aucune région mémoire libre sous 2 Go");
    }

    // malloc : premier bloc libre assez grand (découpé s'il reste de la place), sinon au sommet.
    // Les blocs sont alignés sur 16 octets et remis à zéro.
    public static void* malloc(uint taille)
    {
        long besoin = ((long)taille + ENTETE + 15) & ~15L;
        lock (verrou)
        {
            if (debutTas == 0)
            {
                ReserverTas();
            }
            long* precedent = null;
            long* bloc = listeLibre;
            while (bloc != null && bloc[0] < besoin)
            {
                precedent = bloc;
                bloc = (long*)bloc[1];
            }
            if (bloc != null)
            {
                long* suivant = (long*)bloc[1];
                if (bloc[0] - besoin >= 64)
                {
                    long* reste = (long*)((byte*)bloc + besoin);
                    reste[0] = bloc[0] - besoin;
                    reste[1] = (long)suivant;
                    suivant = reste;
                    bloc[0] = besoin;
                }
                if (precedent == null) listeLibre = suivant; else precedent[1] = (long)suivant;
            }
            else
            {
                if (sommet + besoin > finTas)
                {
                    return null;
                }
                bloc = (long*)sommet;
                bloc[0] = besoin;
                sommet += besoin;
            }
            byte* donnees = (byte*)bloc + ENTETE;
            for (long* mot = (long*)donnees; mot < (long*)((byte*)bloc + bloc[0]); mot++)
            {
                *mot = 0;
            }
            return donnees;
        }
    }

    // free : rend le bloc à la liste libre, rangée par adresse, en le fusionnant avec ses voisins.
    public static void free(void* memoire)
    {
        if (memoire == null)
        {
            return;
        }
        lock (verrou)
        {
            long* bloc = (long*)((byte*)memoire - ENTETE);
            long* precedent = null;
            long* suivant = listeLibre;
            while (suivant != null && suivant < bloc)
            {
                precedent = suivant;
                suivant = (long*)suivant[1];
            }
            bloc[1] = (long)suivant;
            if (suivant != null && (byte*)bloc + bloc[0] == (byte*)suivant)
            {
                bloc[0] += suivant[0];
                bloc[1] = suivant[1];
            }
            if (precedent == null)
            {
                listeLibre = bloc;
            }
            else if ((byte*)precedent + precedent[0] == (byte*)bloc)
            {
                precedent[0] += bloc[0];
                precedent[1] = bloc[1];
            }
            else
            {
                precedent[1] = (long)bloc;
            }
        }
    }

    // operator new[]
    public static void* newTableau(uint taille)
    {
        return malloc(taille);
    }

    // operator new
    public static void* @new(uint taille)
    {
        return malloc(taille);
    }

    // operator delete
    public static void delete(void* memoire)
    {
        free(memoire);
    }

    // Tampon natif des paramètres de lumière d'OpenGL.
    public static void* AllocateBuffer(uint taille)
    {
        return malloc(taille);
    }

    public static void exit(int code)
    {
        Environment.Exit(code);
    }

    public static uint fread(void* tampon, uint taille, uint nombre, _iobuf* fichier)
    {
        return (uint)fread_c(tampon, (UIntPtr)taille, (UIntPtr)nombre, fichier);
    }
}
