namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Genotype call of a cluster: homozygous allele 1 (Q11), heterozygous (Q12), homozygous allele 2 (Q22).
    /// </summary>
    public enum QuadrantCallTypes
    {
        Q11,
        Q12,
        Q22
    }
}
