using System.Linq;
using Miteria.Ortak;
using Miteria.Oyun;
using UnityEngine.UIElements;
using Xunit;

namespace Miteria.Tests;

[Collection("Oyun")]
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

[Collection("Oyun")]
public class HudTestleri(SunucuOrtami ortam)
{
    [Fact]
    public void HudPilotunDurumunuGosterirVeYetenekDugmesiGonderir()
    {
        var o = OyunOrtami.Gir(ortam.S, "HudPilotu", "-taraf", "1");
        Assert.True(OyunOrtami.Bekle(() => OyunOrtami.Konsol.Ekran().Contains("GÖVDE 4.000 / 4.000")));
        Assert.Contains("SEVİYE 1", OyunOrtami.Konsol.Ekran());
        Assert.Contains("[İTKİ]", OyunOrtami.Konsol.Calistir("tikla İTKİ"));
        Assert.True(OyunOrtami.Bekle(() => OyunOrtami.Sunucuda(ortam.S, s => s.PilotBul("HudPilotu").YetenekHazirMs[(int)Yetenek.Itki] > 0)));
        Assert.True(OyunOrtami.Bekle(() => o.YetenekHazirMs[(int)Yetenek.Itki] > 0));
    }
}
