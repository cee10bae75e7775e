// Stand-in for the maker's UI library: toast messages that a layout shows and that go after their seconds.
using Jalbetia.UI.Shared;

namespace Jalbetia.UI.Services;

public class MessageService
{
	public record Message(string Text, Variants Variant);

	private readonly List<Message> messages = new();

	public IReadOnlyList<Message> Messages => messages;

	public event Action OnChange;

	public Task Error(string text, int seconds) => Show(new Message(text, Variants.Danger), seconds);

	public Task Success(string text, int seconds) => Show(new Message(text, Variants.Success), seconds);

	private Task Show(Message message, int seconds)
	{
		messages.Add(message);
		OnChange?.Invoke();
		_ = RemoveAfter(message, seconds);
		return Task.CompletedTask;
	}

	private async Task RemoveAfter(Message message, int seconds)
	{
		await Task.Delay(TimeSpan.FromSeconds(seconds));
		messages.Remove(message);
		OnChange?.Invoke();
	}
}
