using DImagerie;
using Xunit;

public unsafe class RegionTests
{
    [Fact]
    public void LaCroissanceRendLeBlocEtLeMaillageDeSaSurface()
    {
        CImageTroisD volume = Volumes.Ouvrir(16, 16, 16, (x, y, z) =>
            (byte)(x >= 4 && x < 8 && y >= 5 && y < 9 && z >= 6 && z < 10 ? 200 + (x + y) % 3 : 50));
        Assert.Equal(64, volume.CroissanceDeRegion(5, 6, 7));
        Coord3D* region = (Coord3D*)Volumes.Champ(volume, "tempCroissanceRegion");
        for (int i = 0; i < 64; i++)
        {
            Assert.InRange(region[i].x, 4, 7);
            Assert.InRange(region[i].y, 5, 8);
            Assert.InRange(region[i].z, 6, 9);
        }
        CMaillageTriangleChRegion* maillage = volume.maillage;
        Assert.Equal(6 * 16 * 2, maillage->nbTriangles);
        for (int i = 0; i < maillage->nbTriangles * 3; i++)
        {
            float* s = maillage->sommets + 3 * i;
            Assert.InRange(s[0], 2f * 4 / 16 - 1, 2f * 8 / 16 - 1);
            Assert.InRange(s[1], 1 - 2f * 9 / 16, 1 - 2f * 5 / 16);
            Assert.InRange(s[2], 2f * 6 / 16 - 1, 2f * 10 / 16 - 1);
        }
    }
}
