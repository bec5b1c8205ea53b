using solrivik;
using Xunit;

public class UsdfuncTests
{
    [Fact]
    public void Crc16OfAString()
    {
        // 'A' = 0x41, bits high to low, each new bit = bit15 ^ bit13 ^ bit0 ^ input bit, shifted in at the top:
        // worked by hand, 0x41 gives 0xAE00; 0x01 gives 0x8000.
        Assert.Equal(0xAE00, usdfunc.DxCRC16CStr("A"));
        Assert.Equal(0x8000, usdfunc.DxCRC16CStr("\u0001"));
    }

    [Fact]
    public void Crc16TakesTheLowByteOfEachCharAndGivesZeroForNothing()
    {
        Assert.Equal(usdfunc.DxCRC16CStr("A"), usdfunc.DxCRC16CStr("\u0141"));
        Assert.Equal(0, usdfunc.DxCRC16CStr(""));
        Assert.Equal(0, usdfunc.DxCRC16CStr(null));
    }

    [Fact]
    public void HexStrPadsToEightDigits()
    {
        Assert.Equal("000000FF", usdfunc.DxHexStr(255));
        Assert.Equal("1234567890", usdfunc.DxHexStr(0x1234567890));
        Assert.Equal("FFFFFFFFFFFFFFFF", usdfunc.DxHexStr(-1));
    }
}
