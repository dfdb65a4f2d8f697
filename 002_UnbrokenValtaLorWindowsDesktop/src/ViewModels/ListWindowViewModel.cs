/*
 * Backs a simple window that shows a title, body text and a list of lines, with a close command.
 * The first Window attached is kept, and Close closes it. Close does nothing before a Window is
 * attached.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Desktop.Commands;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

public class ListWindowViewModel : ViewModelBase
{
	private Window? view;

	private readonly string title;

	private readonly string body;

	private readonly IReadOnlyList<string> lines;

	public string Body => body;

	/// <summary>
	/// Each read creates a new ActionCommand.
	/// </summary>
	public ActionCommand CloseCommand => new ActionCommand((Action)delegate
	{
		Close();
	});

	public string CloseLabel => Unbroken.ValtaLor.Properties.Strings.LabelCloseBare;

	public IReadOnlyList<string> Lines => lines;

	public string Title => title;

	public ListWindowViewModel(string title, string body, IEnumerable<string> lines)
	{
		this.title = title;
		this.body = body;
		// The lines are copied into a new list, so later changes to the source sequence do not
		// show.
		this.lines = new List<string>(lines);
	}

	public override void AttachView(object view, object? context = null)
	{
		base.AttachView(view, context);
		// Only the first Window is kept. If the first attached view is not a Window, the field
		// stays null and a later attach can still set it.
		if (this.view == null)
		{
			this.view = view as Window;
		}
	}

	public void Close()
	{
		view?.Close();
	}
}
