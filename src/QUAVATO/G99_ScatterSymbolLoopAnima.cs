namespace QUAVATO
{
    /// <summary>G99's scatter loop works like G74's.</summary>
    public class G99_ScatterSymbolLoopAnima : G74_ScatterSymbolLoopAnima
    {
    }
}
