/*
 * Checks the 15 values CalculeFeatureHaralick leaves in caracterisation->valeurs for tiny cubes,
 * with distance 1 and 16 grey levels.
 */
using System;
using DImagerie;
using Xunit;

public unsafe class HaralickTests
{
    static float[] Caracteristiques(Func<int, int, int, byte> voxel, int dim)
    {
        CImageTroisD volume = Volumes.Ouvrir(dim, dim, dim, voxel);
        volume.CalculeFeatureHaralick(0, 0, 0, dim, dim, dim, 1, 16);
        float[] c = new float[15];
        for (int i = 0; i < 15; i++) c[i] = volume.caracterisation->valeurs[i];
        return c;
    }

    [Fact]
    public void UnBlocUniformeNAQuUnNiveauDeGris()
    {
        float[] c = Caracteristiques((x, y, z) => 100, 6);
        Assert.Equal(0f, c[7]);
        Assert.Equal(0f, c[5]);
        Assert.Equal(1f, c[9]);
        Assert.Equal(1f, c[14]);
        // Integer division: 100 * 16 / 256 = 6, the quantised level of 100.
        Assert.Equal(100 * 16 / 256, c[10]);
    }

    [Fact]
    public void UnDamierADuContraste()
    {
        float[] c = Caracteristiques((x, y, z) => (byte)((x + y + z) % 2 == 0 ? 0 : 255), 6);
        Assert.True(c[5] > 50 && c[5] < 225);
        Assert.True(c[7] > 0);
        Assert.True(c[8] < 0);
    }

    [Fact]
    public void LesTreizeDirectionsComptentChacuneLeursCouples()
    {
        // Un voxel clair au centre d'un cube 3³ : chaque direction compte 2 couples (centre, voisin)
        // dans chaque sens ; le cube compte 316 couples en tout sur les 13 directions.
        float[] c = Caracteristiques((x, y, z) => (byte)(x == 1 && y == 1 && z == 1 ? 255 : 0), 3);
        // 255 quantises to 15 and 0 to 0, so each couple touching the centre adds 15² = 225. There
        // are 13 directions × 2 neighbours × 2 senses = 52 such couples, out of 316 in total.
        Assert.Equal(225.0 * 52 / 316, c[5], 3);
    }
}
