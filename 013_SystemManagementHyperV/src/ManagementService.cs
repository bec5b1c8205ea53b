namespace System.Management.HyperV
{
}
