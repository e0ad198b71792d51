/*
 * Keeps k nearest-neighbour entries in a native array of k records of 80 bytes each. A record
 * holds a zero-terminated string at offset 0 and a float at offset 76.
 */
namespace DImagerie
{
    public unsafe class CKppv
    {
        private string compareVect;
        private fichCarac* ppv;
        private resultat* resFinal;
        private string TestCompareVect;
        private string Resultat;
        private int k;

        public CKppv(string compareVect, string TestCompareVect, int k)
        {
            this.compareVect = compareVect;
            this.TestCompareVect = TestCompareVect;
            this.k = k;
            this.ppv = (fichCarac*) Module1.malloc((uint) (k * 80));
        }

        public void DecalerKppv(int ik)
        {
            // Moves each record from ik to the next-to-last one place down, last first, dropping
            // the old last record so slot ik can be overwritten. With k = 5 and ik = 1 it copies 3
            // to 4, 2 to 3 and 1 to 2; if ik is k - 1 or more, nothing moves.
            int dernier = this.k - 1;
            if (dernier > ik)
            {
                int decalage = dernier * 80;
                uint restants = (uint) (dernier - ik);
                do
                {
                    sbyte* source = ((sbyte*) this.ppv) + decalage - 80;
                    sbyte* destination = ((sbyte*) this.ppv) + decalage;
                    sbyte caractere;
                    // Copies the string up to and including its terminator.
                    do
                    {
                        caractere = *source;
                        *destination = caractere;
                        source++;
                        destination++;
                    }
                    while (caractere != 0);
                    *((float*) (((sbyte*) this.ppv) + decalage + 76)) = *((float*) (((sbyte*) this.ppv) + decalage - 4));
                    decalage -= 80;
                    restants--;
                }
                while (restants > 0);
            }
        }
    }
}
