using Miteria.Oyun;
using Xunit;

namespace Miteria.Tests;

public class BaslangicTestleri
{
    [Fact]
    public void OyunKendiniBaslatirVeGirisEkraniniKurar()
    {
        var o = OyunOrtami.Baslat("-sunucu", "ws://127.0.0.1:1/oyun");
        Assert.NotNull(o);
        Assert.Equal(Ekran.Giris, o.Ekran);
        string ekran = OyunOrtami.Konsol.Ekran();
        Assert.Contains("PİLOT ADI", ekran);
        Assert.Contains("[GİRİŞ YAP]", ekran);
    }
}
