using System.Linq;

namespace CymeRo.Menu
{
    /// <summary>
    /// Фильтр текста имени пользователя
    /// </summary>
    public class TextFilter
    {
        /// <summary>
        /// Оставляет в тексте только буквы и цифры
        /// </summary>
        /// <param name="text">Введённый текст</param>
        public string CheckFilter(string text)
        {
            return new string(text.Where(char.IsLetterOrDigit).ToArray());
        }
    }
}
