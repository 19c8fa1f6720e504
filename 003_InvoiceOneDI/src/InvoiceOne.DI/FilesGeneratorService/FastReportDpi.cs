/*
 * Sets two private static fields of FastReport's DrawUtils to 96 through reflection for the life
 * of a scope and writes the saved values back when the scope is disposed. EnterScope returns the
 * scope boxed as IDisposable for use in a using block. When the type or either field cannot be
 * found, or reading or writing them throws, Enter returns a default scope whose _active is false,
 * so Dispose does nothing. The fields are static, so the change reaches every report rendered in
 * the process while the scope is open.
 */
using System;
using System.Reflection;

namespace InvoiceOne.DI.FilesGeneratorService
{
    /// <summary>
    ///     Workaround para o fallback de horizontalização de conteúdo do FastReport.OpenSource sob DPI HiDPI.
    ///     Força 96 DPI lógico durante a renderização / Export.Prepare, evitando o tamanho duplo do fallback.
    /// </summary>
    public class FastReportDpi
    {
        public static IDisposable EnterScope() => FastReportDpi96Scope.Enter();

        private readonly struct FastReportDpi96Scope : IDisposable
        {
            private const int Dpi96 = 96;

            /// <summary>
            /// Looked up once at type initialization; the null-conditional calls leave both
            /// FieldInfo values null when the type is absent.
            /// </summary>
            private static readonly Type DrawUtilsType = typeof(FastReport.Report).Assembly.GetType("FastReport.Utils.DrawUtils");
            private static readonly FieldInfo FScreenDpiField = DrawUtilsType?.GetField("FScreenDpi", BindingFlags.Static | BindingFlags.NonPublic);
            private static readonly FieldInfo FDpiFXField = DrawUtilsType?.GetField("FDpiFX", BindingFlags.Static | BindingFlags.NonPublic);

            private readonly int _savedScreenDpi;
            private readonly float _savedDpiFX;
            /// <summary>
            /// False in a default instance, marking a scope that saved nothing and must not
            /// restore.
            /// </summary>
            private readonly bool _active;

            private FastReportDpi96Scope(int savedScreenDpi, float savedDpiFX, bool active)
            {
                _savedScreenDpi = savedScreenDpi;
                _savedDpiFX = savedDpiFX;
                _active = active;
            }

            internal static FastReportDpi96Scope Enter()
            {
                if (FScreenDpiField == null || FDpiFXField == null)
                    return default;

                try
                {
                    // The casts expect an int and a float field; any other type throws and the
                    // catch returns an inactive scope.
                    int savedScreenDpi = (int)FScreenDpiField.GetValue(null);
                    float savedDpiFX = (float)FDpiFXField.GetValue(null);

                    FScreenDpiField.SetValue(null, Dpi96);
                    FDpiFXField.SetValue(null, (float)Dpi96);

                    return new FastReportDpi96Scope(savedScreenDpi, savedDpiFX, true);
                }
                catch
                {
                    return default;
                }
            }

            /// <summary>
            /// Writes back the values saved in Enter; a default scope or missing fields return
            /// early, and failures are swallowed so disposal never throws.
            /// </summary>
            public void Dispose()
            {
                if (!_active || FScreenDpiField == null || FDpiFXField == null)
                    return;

                try
                {
                    FScreenDpiField.SetValue(null, _savedScreenDpi);
                    FDpiFXField.SetValue(null, _savedDpiFX);
                }
                catch
                {
                    // Nunca lança em Dispose
                }
            }
        }
    }
}
