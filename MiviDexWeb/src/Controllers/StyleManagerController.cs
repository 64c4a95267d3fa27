using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Export;
using MiviDex.Common.Style.Set;
using MiviDex.Web.Services.StyleMigration;
using MiviDex.Web.Utils;
using MiviDex.Web.Websocket;
using MiviDex.Web.Websocket.Messages.Style;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System.Text.Json;

namespace MiviDex.Web.Controllers
{
	[ApiController]
	[Route("api/style/set")]
	[ControllerName("StyleSet")]
	[Microsoft.AspNetCore.Mvc.Produces("application/json")]
	public class StyleManagerController : Controller
	{
		private readonly StyleSetManager _styleSetManager;
		private readonly StyleVariantManager _styleVariantManager;
		private readonly StyleEditorV2Registry _styleEditorV2Registry;
		private readonly StyleV2ProvisioningService _styleV2ProvisioningService;
		private readonly ActiveSet _activeSet;
		private readonly InGameSocketServer _inGameSocketServer;
		private readonly PreGameSocketServer _preGameSocketServer;
		private readonly PostGameSocketServer _postGameSocketServer;
		private readonly StylePackageService stylePackageService;
		private readonly ILogger<StyleManagerController> _logger;


		public StyleManagerController(
			InGameSocketServer inGameSocketServer,
			PreGameSocketServer preGameSocketServer,
			PostGameSocketServer postGameSocketServer,
			StyleSetManager styleSetManager,
		StyleVariantManager styleVariantManager,
		StyleEditorV2Registry styleEditorV2Registry,
		StyleV2ProvisioningService styleV2ProvisioningService,
		ActiveSet activeSet,
		StylePackageService stylePackageService,
			ILogger<StyleManagerController> logger)
		{
			_styleSetManager = styleSetManager;
			_styleVariantManager = styleVariantManager;
			_styleEditorV2Registry = styleEditorV2Registry;
			_styleV2ProvisioningService = styleV2ProvisioningService;
			_activeSet = activeSet;
			_inGameSocketServer = inGameSocketServer;
			_preGameSocketServer = preGameSocketServer;
			_postGameSocketServer = postGameSocketServer;
			this.stylePackageService = stylePackageService;
			_logger = logger;
		}

		/// <summary>
		/// Retrieves the name of the active set for the specified phase.
		/// </summary>
		[HttpGet("{phase}/active")]
		[ProducesResponseType(typeof(string), 200)]
		public IActionResult GetActiveSet(SetPhaseType phase)
		{
			// The indexer on ActiveSets is used directly, so a phase that has no entry surfaces
			// whatever that collection does for a missing key. Nothing is caught here.
			return Ok(_activeSet.ActiveSets[phase]);
		}

		/// <summary>
		/// Updates or adds a style variant to the specified style set.
		/// </summary>
		/// <param name="phase">The phase of the style set to add to, e.g., 'Preset'.</param>
		/// <param name="setName">The name of the style set to add to, e.g., 'Default'.</param>
		/// <param name="variantIdentifier">The identifier of the variant to be updated or added.</param>
		/// <param name="variantName">The name of the variant to be updated or added.</param>
		/// <param name="isActive">Optional flag to indicate if the variant should be active. Default is true.</param>
		[HttpPut("{phase}/{setName}/variants/{variantIdentifier}")]
		[ProducesResponseType(typeof(StyleSet), 200)]
		[ProducesResponseType(typeof(string), 404)]
		[ProducesResponseType(typeof(string), 400)]
		public IActionResult UpdateSetVariant(
			[FromRoute] SetPhaseType phase,
			[FromRoute] string setName,
			[FromRoute] string variantIdentifier,
		[FromQuery] string variantName,
		[FromQuery] bool isActive = true)
		{
			// The set is loaded in OnLoadRaw mode here, while RemoveSetVariant and
			// DuplicateStyleSet load in OnLoadReference mode. A change to one endpoint's loading
			// mode should be checked against what SaveStyleSet then writes back.
			var styleSet = _styleSetManager.GetStyleSet(phase, setName, StyleSetLoadingMode.OnLoadRaw);
			if (styleSet == null)
			{
				return NotFound($"Style set with name '{setName}' was not found.");
			}

			var styleVariant = _styleVariantManager.GetStyleVariantType(variantIdentifier);
			if (styleVariant == null)
			{
				return BadRequest($"Variant type '{variantIdentifier}' could not be resolved.");
			}

			// UpdateVariantEntry is generic over the variant type, and that type is known only at
			// runtime, so the method is closed over it through reflection. The IsAssignableFrom
			// check keeps MakeGenericMethod from being called with a type that is not an
			// IStyleVariant.
			if (typeof(IStyleVariant).IsAssignableFrom(styleVariant))
			{
				var method = typeof(StyleSet)
					.GetMethod(nameof(StyleSet.UpdateVariantEntry))?
					.MakeGenericMethod(styleVariant);
				// The arguments go in the order variantName, isActive. Changing the parameters of
				// UpdateVariantEntry breaks this call at runtime, not at compile time, and the
				// error shows up as a TargetParameterCountException or an ArgumentException.
				method?.Invoke(styleSet, new object[] { variantName, isActive });
			}
			else
			{
				return BadRequest($"The type '{styleVariant.Name}' is not a valid style variant.");
			}

			// The set is saved only after the variant entry has been updated, so a request that
			// fails validation leaves the stored set unchanged.
			_styleSetManager.SaveStyleSet(styleSet, false);

			return Ok(styleSet);
		}

		/// <summary>
		/// Removes a style variant from the specified style set.
		/// </summary>
		/// <param name="phase">The phase of the style set to remove from, e.g., 'Preset'.</param>
		/// <param name="setName">The name of the style set to remove from, e.g., 'Default'.</param>
		/// <param name="variantIdentifier">The identifier of the variant to be removed.</param>
		[HttpDelete("{phase}/{setName}/variants/{variantIdentifier}")]
		[ProducesResponseType(typeof(StyleSet), 200)]
		[ProducesResponseType(typeof(string), 404)]
		[ProducesResponseType(typeof(string), 400)]
		public IActionResult RemoveSetVariant(
			[FromRoute] SetPhaseType phase,
			[FromRoute] string setName,
			[FromRoute] string variantIdentifier)
		{
			if (string.IsNullOrWhiteSpace(setName))
			{
				return BadRequest("Style set name cannot be empty.");
			}

			if (string.IsNullOrWhiteSpace(variantIdentifier))
			{
				return BadRequest("Variant identifier cannot be empty.");
			}

			var styleSet = _styleSetManager.GetStyleSet(phase, setName, StyleSetLoadingMode.OnLoadReference);
			if (styleSet == null)
			{
				return NotFound($"Style set with name '{setName}' was not found.");
			}

			// RemoveVariantEntry returns false when the set has no entry for the identifier, so an
			// unknown identifier gives a 404, not a 400.
			if (!styleSet.RemoveVariantEntry(variantIdentifier))
			{
				return NotFound($"Style set with name '{setName}' does not contain a variant for {variantIdentifier}.");
			}

			_styleSetManager.SaveStyleSet(styleSet, false);

			return Ok(styleSet);
		}

		/// <summary>
		/// Retrieves the style variant values for a specific set and variant identifier.
		/// </summary>
		/// <param name="phase">The phase of the style set, e.g., 'Preset'.</param>
		/// <param name="setName">The name of the style set, e.g., 'Default'.</param>
		/// <param name="variantType">The identifier of the variant.</param>
		[HttpGet("{phase}/{setName}/variants/{variantType}")]
		[ProducesResponseType(typeof(object), 200)]
		[ProducesResponseType(typeof(string), 404)]
		[ProducesResponseType(typeof(string), 400)]
		public IActionResult GetSetVariantStyle([FromRoute] SetPhaseType phase, string setName, string variantType)
		{
			if (string.IsNullOrWhiteSpace(setName))
			{
				return BadRequest("Style set name cannot be empty.");
			}

			if (string.IsNullOrWhiteSpace(variantType))
			{
				return BadRequest("Variant type cannot be empty.");
			}

			var styleSet = _styleSetManager.GetStyleSet(phase, setName, StyleSetLoadingMode.OnLoadRaw);
			if (styleSet == null)
			{
				return NotFound($"Style set with name '{setName}' was not found.");
			}

			if (styleSet.Style == null)
			{
				return NotFound($"Styles could not be loaded for '{setName}'.");
			}

			if (!styleSet.Style.TryGetValue(variantType, out var styleVariant))
			{
				return NotFound($"Style set with name '{setName}' does not contain a variant for {variantType}.");
			}
			return Ok(styleVariant);
		}

		/// <summary>
		/// Updates the active style set for a given phase.
		/// </summary>
		[HttpPut("{phase}/active")]
		[ProducesResponseType(typeof(List<string>), 200)]
		public async Task<IActionResult> UpdateActiveSet([FromRoute] SetPhaseType phase, [FromQuery] string name)
		{
			// When the requested name is already active, the method returns early and nothing is
			// broadcast, so clients are not sent duplicate update messages. An equal name still
			// returns the same two-element list as a real change.
			if (_activeSet.ActiveSets[phase] == name)
			{
				return Ok(new List<string> { phase.ToFriendlyString(), name });
			}

			// The active set is changed before the broadcast, so the message built from _activeSet
			// already carries the new name. If these two steps swap, clients are told the old set.
			_activeSet.ActiveSets[phase] = name;

			// Notify the socket clients of the affected phase about the new active set
			if (phase == SetPhaseType.InGame)
			{
				await _inGameSocketServer.BroadcastAsync(new ActiveStyleSetUpdateMessage(_activeSet, phase));
			}
			else if (phase == SetPhaseType.PreGame)
			{
				await _preGameSocketServer.BroadcastAsync(new ActiveStyleSetUpdateMessage(_activeSet, phase));
			}
			else if (phase == SetPhaseType.PostGame)
			{
				await _postGameSocketServer.BroadcastAsync(new ActiveStyleSetUpdateMessage(_activeSet, phase));
			}
			return Ok(new List<string> { phase.ToFriendlyString(), name });
		}

		/// <summary>
		/// Retrieves a list of style set names for a specific phase.
		/// </summary>
		/// <param name="phase">The phase of the style set to retrieve.</param>
		/// <returns>A list of style set names categorized by type.</returns>
		/// <response code="200">Successfully retrieved the list of style set names.</response>
		[HttpGet("{phase}")]
		[ProducesResponseType(typeof(StyleSetNameCollection), 200)]
		public IActionResult GetSetNames([FromRoute] SetPhaseType phase)
		{
			var sets = _styleSetManager.GetPhaseSets(phase);
			return Ok(sets);
		}

		/// <summary>
		/// Retrieves a list of style variants for a specific phase.
		/// </summary>
		/// <param name="phase">The phase of the style set to retrieve.</param>
		/// <returns>A list of style variants categorized by type.</returns>
		/// <response code="200">Successfully retrieved the list of style variants.</response>
		[HttpGet("{phase}/variants")]
		[ProducesResponseType(typeof(Dictionary<string, StyleVariantManager.StyleVariantNameData>), 200)]
		public IActionResult GetPhaseVariants([FromRoute] SetPhaseType phase)
		{
			var phaseName = phase.ToFriendlyString();
			var variants = new Dictionary<string, StyleVariantManager.StyleVariantNameData>();
			foreach (var styleType in _styleVariantManager.StyleTypeCache)
			{
				// Only the first StyleVariantAttribute declared directly on the type is read,
				// because inherit is false. Types without the attribute never appear in the
				// result.
				var attr = styleType.Value.GetCustomAttributes(typeof(StyleVariantAttribute), false).FirstOrDefault() as StyleVariantAttribute;
				// OutDir is compared with the phase's friendly name ignoring case. For example, an
				// OutDir of "ingame" matches a phase whose friendly name is "InGame".
				if (attr != null && string.Equals(attr.OutDir, phaseName, StringComparison.OrdinalIgnoreCase))
				{
					// Only include variants that match the requested phase
					var variantData = _styleVariantManager.GetStyleVariantNames(styleType.Key);
					variantData.Category = attr.Category;
					var descriptor = _styleEditorV2Registry.FindByIdentifier(phase, styleType.Key);
					var legacyDescriptor = _styleEditorV2Registry.FindByLegacyIdentifier(phase, styleType.Key);
					// When there is no descriptor, the display name falls back to the raw type
					// key.
					variantData.DisplayName = descriptor?.DisplayName ?? styleType.Key;
					// A variant stays hidden in the editor unless the registry has a release-ready
					// descriptor for its identifier. Having no descriptor counts as hidden.
					variantData.HiddenInEditor = descriptor == null || !descriptor.ReleaseReady;
					// ReplacementIdentifier is null unless the key is registered as a legacy
					// identifier, in which case it points at the descriptor that replaces it.
					variantData.ReplacementIdentifier = legacyDescriptor?.Identifier;
					variants[styleType.Key] = variantData;
				}
			}
			return Ok(variants);
		}

		/// <summary>
		/// Deletes a style set with the specified phase and name.
		/// </summary>
		/// <param name="phase">The phase of the style set to delete, e.g., 'Preset'.</param>
		/// <param name="setName">The name of the style set to delete, e.g., 'MyCustomSet'.</param>
		/// <returns>An IActionResult indicating the result of the operation.</returns>
		/// <response code="200">When the style set is successfully deleted.</response>
		/// <response code="400">When there is a file access error or the set cannot be deleted.</response>
		/// <response code="404">When no style set is found with the specified name and phase.</response>
		[HttpDelete("{phase}/{setName}")]
		[ProducesResponseType(200)]
		[ProducesResponseType(typeof(string), 400)]
		[ProducesResponseType(typeof(string), 404)]
		public IActionResult DeleteSet([FromRoute] SetPhaseType phase, [FromRoute] string setName)
		{
			try
			{
				// A false return from DeleteStyleSet becomes a 400. A missing set is reported only
				// through a KeyNotFoundException, which becomes a 404.
				if (_styleSetManager.DeleteStyleSet(phase, setName))
				{
					return Ok();
				}
				
				return BadRequest("Failed to delete style set.");
			}
			catch (ArgumentException ex)
			{
				return BadRequest(ex.Message);
			}
			catch (KeyNotFoundException ex)
			{
				return NotFound(ex.Message);
			}
		}

		/// <summary>
		/// Updates an existing style set.
		/// </summary>
		/// <param name="phase">The phase of the style set to update (e.g., 'Preset', 'InGame').</param>
		/// <param name="setName">The name of the style set to update.</param>
		/// <param name="styleSet">The updated style set data.</param>
		/// <returns>The updated style set on success; otherwise an error response.</returns>
		/// <response code="200">Returns the updated style set.</response>
		/// <response code="400">Invalid request (e.g., payload cannot deserialize, invalid name).</response>
		/// <response code="404">The specified style set was not found.</response>
		[HttpPatch("{phase}/{setName}")]
		[ProducesResponseType(200)]
		[ProducesResponseType(typeof(string), 400)]
		[ProducesResponseType(typeof(string), 404)]
		public IActionResult UpdateSet([FromRoute] SetPhaseType phase, [FromRoute] string setName, [FromBody] StyleSet styleSet)
		{
			try
			{
				var updatedSet = _styleSetManager.UpdateStyleSet(phase, setName, styleSet);
				return Ok(updatedSet);
			}
			catch (ArgumentException ex)
			{
				return BadRequest(ex.Message);
			}
			catch (KeyNotFoundException ex)
			{
				return NotFound(ex.Message);
			}
		}

		/// <summary>
		/// Creates a new StyleSet.
		/// </summary>
		/// <param name="phase">The phase of the style set to add to, e.g., 'Preset'.</param>
		/// <param name="setName">The name of the style set to create, e.g., 'MyCustomSet'.</param>
		/// <param name="styleSet">The style set to create.</param>
		/// <returns>A response indicating the result of the creation operation.</returns>
		/// <response code="200">If the style set was created successfully.</response>
		/// <response code="400">If a style set with the same name already exists or validation fails.</response>
		[HttpPost("{phase}/{setName}")]
		[ProducesResponseType(typeof(StyleSet), 200)]
		[ProducesResponseType(typeof(string), 400)]
		public IActionResult CreateSet([FromRoute] SetPhaseType phase, [FromRoute] string setName, [FromBody] StyleSet styleSet)
		{
			// The name is checked across both preset and custom names, ignoring case.
			// CreateStyleSet can still throw ArgumentException for names it rejects.
			if (StyleSetNameExists(phase, setName))
			{
				return BadRequest($"Style set with name '{setName}' already exists.");
			}

			try
			{
				var createdSet = _styleSetManager.CreateStyleSet(phase, setName, styleSet);
				return Ok(createdSet);
			}
			catch (ArgumentException ex)
			{
				return BadRequest(ex.Message);
			}
		}

		/// <summary>
		/// Duplicates an existing style set.
		/// </summary>
		/// <param name="phase">The phase of the style set to duplicate, e.g., 'Preset'.</param>
		/// <param name="name">The name of the style set to duplicate, e.g., 'default'.</param>
		/// <param name="newName">The optional name for the duplicated style set. If not provided, a default name will be generated.</param>
		/// <returns>The duplicated style set.</returns>
		/// <response code="200">The duplicated style set.</response>
		/// <response code="400">If the base name is empty, invalid, or the new name already exists.</response>
		/// <response code="404">If the style set to duplicate is not found.</response>
		[HttpPost("{phase}/{name}/duplicate")]
		[ProducesResponseType(typeof(StyleSet), 200)]
		[ProducesResponseType(typeof(string), 404)]
		[ProducesResponseType(typeof(string), 400)]
		public IActionResult DuplicateStyleSet([FromRoute] SetPhaseType phase, [FromRoute] string name, [FromQuery] string? newName)
		{
			// Validate required parameters early
			if (string.IsNullOrWhiteSpace(name))
			{
				return BadRequest("Style set name cannot be empty.");
			}

			// Retrieve the original style set
			var styleSet = _styleSetManager.GetStyleSet(phase, name, StyleSetLoadingMode.OnLoadReference);
			if (styleSet == null)
			{
				return NotFound($"Style set with name '{name}' was not found.");
			}

			// Compute and validate the target name
			var copyName = newName ?? $"{name}(Copy)";
			// The copy name is checked as a file name before any lookup, because a set is stored
			// under its name.
			if (StyleSetManager.IsValidStyleSetName(copyName) == false)
			{
				return BadRequest($"Style set name '{copyName}' cannot be used as a file name.");
			}

			// Check for name collisions
			if (StyleSetNameExists(phase, copyName))
			{
				return BadRequest($"Style set with name '{copyName}' already exists.");
			}

			// Create a new StyleSet with copied properties
			var newStyleSet = new StyleSet(_styleSetManager, phase)
			{
				Name = copyName,
				GlobalProperties = styleSet.GlobalProperties
			};

			// Copy entries
			foreach (var entry in styleSet)
			{
				newStyleSet.Add(entry.Key, entry.Value);
			}

			// The copy is written only after name validation and the collision check, so a
			// rejected request creates nothing on disk.
			_styleSetManager.SaveStyleSet(newStyleSet, false);

			return Ok(newStyleSet);
		}

		/// <summary>
		/// A blank name counts as not existing, so callers rely on later validation to reject it.
		/// The comparison with preset and custom names ignores case, so "Default" collides with
		/// "default".
		/// </summary>
		private bool StyleSetNameExists(SetPhaseType phase, string setName)
		{
			if (string.IsNullOrWhiteSpace(setName))
			{
				return false;
			}

			var existing = _styleSetManager.GetPhaseSets(phase);
			// Null Preset or Custom lists are treated as empty rather than failing.
			var allNames = (existing.Preset ?? Array.Empty<string>())
				.Concat(existing.Custom ?? Array.Empty<string>());
			return allNames.Any(existingName => string.Equals(existingName, setName, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Exports the style set with the specified phase and name.
		/// </summary>
		/// <param name="phase">The phase of the style set to export, e.g., 'InGame'.</param>
		/// <param name="name">The name of the style set to export, e.g., 'MyCustomSet'.</param>
		/// <returns>An IActionResult containing the exported style set file.</returns>
		/// <response code="200">When the style set is successfully exported.</response>
		/// <response code="400">When there is an error during export or file access issues.</response>
		/// <response code="404">When no style set is found with the specified name and phase.</response>
		[HttpGet("{phase}/{name}/export")]
		[Produces("application/x.bb.lbstyle")]
		[ProducesResponseType(typeof(FileResult), 200)]
		[ProducesResponseType(typeof(string), 404)]
		[ProducesResponseType(typeof(string), 400)]
		[ProducesResponseType(typeof(string), 500)]
		public async Task<IActionResult> ExportStyleSet([FromRoute] SetPhaseType phase, [FromRoute] string name)
		{
			if (string.IsNullOrWhiteSpace(name))
			{
				return BadRequest("Style set name cannot be empty.");
			}

			var styleSet = _styleSetManager.GetStyleSet(phase, name, StyleSetLoadingMode.OnLoadRaw);
			if (styleSet == null)
			{
				return NotFound($"Style set with name '{name}' was not found.");
			}

			try
			{
				// Each export gets a fresh random directory under the temp path, so concurrent
				// exports do not write over each other.
				var tempDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
				var result = await stylePackageService.ExportStyleSetAsync(phase, name, new StyleExportOptions 
				{ 
					IncludeAssets = true,
					TargetDirectory = tempDir
				});

				if (result == null)
				{
					_logger.LogError("ExportStyleSetAsync returned null for phase {Phase} and name {Name}", phase, name);
					return StatusCode(500, "An unknown error occurred during the export process.");
				}

				if (!result.Success)
				{
					_logger.LogError("ExportStyleSetAsync failed for phase {Phase} and name {Name} with error: {ErrorMessage}", phase, name, result.ErrorMessage);
					return StatusCode(500, "An error occurred during the export process: " + result.ErrorMessage);
				}

				if (result.Warnings.Count > 0)
				{
					_logger.LogWarning("ExportStyleSetAsync completed with warnings for phase {Phase} and name {Name}: {Warnings}", phase, name, string.Join("; ", result.Warnings));
				}

						// Even after a reported success, the archive is checked on disk before it
						// is read, so a missing file returns 500 instead of throwing.
						if (string.IsNullOrWhiteSpace(result.ExportPath) || !System.IO.File.Exists(result.ExportPath))
						{
							_logger.LogError("ExportStyleSetAsync reported success but the export file does not exist at path: {ExportPath}", result.ExportPath);
							return StatusCode(500, "The export file could not be found after a successful export.");
						}

						// The whole archive is read into memory before the temp files are deleted,
						// because the response is sent after this method returns.
						var fileBytes = await System.IO.File.ReadAllBytesAsync(result.ExportPath);
						var fileDownloadName = Path.GetFileName(result.ExportPath);

						// Clean up temporary archive file and directory after reading
						try { if (System.IO.File.Exists(result.ExportPath)) System.IO.File.Delete(result.ExportPath); } catch (Exception ex) { _logger.LogWarning("Failed to delete temporary file {TempFile}: {ExceptionMessage}", result.ExportPath, ex.Message); }
						try { if (System.IO.Directory.Exists(tempDir)) System.IO.Directory.Delete(tempDir, true); } catch (Exception ex) { _logger.LogWarning("Failed to delete temporary directory {TempDir}: {ExceptionMessage}", tempDir, ex.Message); }

						// The content type comes from the archive's extension. For example, an
						// archive "set.lbstyle" is served as "application/x.bb.lbstyle".
						var extension = Path.GetExtension(fileDownloadName).ToLowerInvariant();
                        return File(fileBytes, "application/x.bb" + extension, fileDownloadName);
			}
			catch (Exception ex)
			{
				return StatusCode(500, $"An error occurred while exporting the style set: {ex.Message}");
			}
		}

		/// <summary>
		/// Imports a style set from an uploaded style package.
		/// </summary>
		/// <param name="overwrite">When true, replaces an existing style set, variant or asset that collides with the import.</param>
		/// <param name="renameTo">Optional new name for the imported style set (takes precedence over the package name).</param>
		/// <returns>The outcome of the import.</returns>
		/// <response code="200">The import succeeded.</response>
		/// <response code="400">The uploaded file is invalid or parsing failed.</response>
		/// <response code="409">A style set with the same name already exists and overwrite was not requested.</response>
		[HttpPost("import")]
		[Consumes("multipart/form-data")]
		[ProducesResponseType(typeof(StyleImportResult), 200)]
		[ProducesResponseType(typeof(string), 400)]
		[ProducesResponseType(typeof(string), 409)]
		[ProducesResponseType(typeof(string), 500)]
		public async Task<IActionResult> ImportStyleSet(
			[FromQuery] bool overwrite = false,
			[FromQuery] string? renameTo = null)
		{
			string? tempFilePath = null;
			try
			{
				// Requests that are not multipart form data, or that carry no files, are rejected
				// before the form is used further.
				if (!Request.HasFormContentType || !Request.Form.Files.Any())
				{
					return BadRequest("No file uploaded.");
				}

				// Only the first uploaded file is imported, and any further files are ignored.
				var uploadedFile = Request.Form.Files[0];
				if (uploadedFile.Length == 0)
				{
					return BadRequest("Uploaded file is empty.");
				}

				// Copy the uploaded package to a temp location so the importer can read it regardless of stream lifetime.
				tempFilePath = Path.GetTempFileName();
				await using (var stream = System.IO.File.Create(tempFilePath))
				{
					await uploadedFile.CopyToAsync(stream);
				}

				var importResult = await stylePackageService.ImportStylePackageAsync(
					tempFilePath,
					new StyleImportOptions
					{
						OverwriteExisting = overwrite,
						RenameStyleSetTo = string.IsNullOrWhiteSpace(renameTo) ? null : renameTo.Trim()
					});

				if (!importResult.Success)
				{
					// A Conflict maps to 409, an InvalidPackage to 400, and any other error kind
					// to 500.
					return importResult.ErrorKind switch
					{
						StyleImportErrorKind.Conflict => Conflict(importResult.ErrorMessage),
						StyleImportErrorKind.InvalidPackage => BadRequest(importResult.ErrorMessage),
						_ => StatusCode(500, "An error occurred during import: " + importResult.ErrorMessage),
					};
				}

				return Ok(importResult);
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, "Unhandled failure while importing a style set");
				return StatusCode(500, $"An error occurred while importing the style set: {ex.Message}");
			}
			finally
			{
				// The temp file is deleted on every path, including early returns and exceptions.
				// Failures to delete are swallowed so they cannot replace the response.
				try
				{
					if (tempFilePath is not null && System.IO.File.Exists(tempFilePath))
					{
						System.IO.File.Delete(tempFilePath);
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Retrieves the style set details and variant values by name.
		/// </summary>
		/// <param name="phase">The phase of the style set to retrieve, e.g., 'Preset'.</param>
		/// <param name="name">The name of the style set to retrieve.</param>
		/// <returns>The style set and its variant values, or an error response.</returns>
		/// <response code="200">Returns the complete style set object.</response>
		/// <response code="400">Invalid name provided.</response>
		/// <response code="404">Style set not found.</response>
		[HttpGet("{phase}/{name}/populated")]
		[ProducesResponseType(typeof(Dictionary<string, object>), 200)]
		[ProducesResponseType(typeof(string), 404)]
		[ProducesResponseType(typeof(string), 400)]
		public IActionResult GetStyleSetAndValues([FromRoute] SetPhaseType phase, [FromRoute] string name)
		{
			if (string.IsNullOrWhiteSpace(name))
			{
				return BadRequest("Style set name cannot be empty.");
			}

			var styleSet = _styleSetManager.GetStyleSet(phase, name, StyleSetLoadingMode.OnLoadRaw);
			if (styleSet == null)
			{
				return NotFound($"Style set with name '{name}' was not found.");
			}

			var populatedStyles = new Dictionary<string, object>();
			foreach (var styleEntry in styleSet)
			{
				// Entries that the registry does not mark as release ready are skipped before the
				// active flag is looked at.
				if (!_styleEditorV2Registry.IsReleaseReady(phase, styleEntry.Key))
				{
					continue;
				}

				var styleType = styleEntry.Key;
				var variantName = styleEntry.Value.Variant;
				var isActive = styleEntry.Value.IsActive;

				// Inactive entries are left out, so the result holds only variants that are both
				// active and release ready.
				if (!isActive)
				{
					continue;
				}

				// A single entry whose variant cannot be resolved fails the whole request with a
				// 404, and no partial result is returned.
				if (_styleVariantManager.TryGetStyleVariant(styleType, variantName, out var styleVariant) == false)
				{
					return NotFound($"Style variant with identifier '{styleType}' and name '{variantName}' was not found.");
				}
				populatedStyles[styleType] = styleVariant!;
			}

			return Ok(populatedStyles);
		}

		/// <summary>
		/// Retrieves the shared asset URI from the style set's properties.
		/// </summary>
		/// <param name="phase">The phase of the style set to retrieve, e.g., 'Preset'.</param>
		/// <param name="name">The name of the style set to retrieve.</param>
		/// <returns>The shared asset URI from the style set properties, or an error response if not found.</returns>
		/// <response code="200">Returns the shared asset URI.</response>
		/// <response code="400">Invalid name provided.</response>
		/// <response code="404">Style set not found.</response>
		[HttpGet("{phase}/{name}/uri")]
		[ProducesResponseType(typeof(string), 200)]
		[ProducesResponseType(typeof(string), 404)]
		[ProducesResponseType(typeof(string), 400)]
		public IActionResult GetStyleSetUri([FromRoute] SetPhaseType phase, [FromRoute] string name)
		{
			if (string.IsNullOrWhiteSpace(name))
			{
				return BadRequest("Style set name cannot be empty.");
			}

			var styleSet = _styleSetManager.GetStyleSet(phase, name, StyleSetLoadingMode.OnLoadRaw);
			if (styleSet == null)
			{
				return NotFound($"Style set with name '{name}' was not found.");
			}

			var uri = ResolveStyleSetUri(styleSet);
			return Ok(uri);
		}

		private static string ResolveStyleSetUri(StyleSet styleSet)
		{
			// The first non-blank Uri among the set's entries wins, in enumeration order. A set
			// with none returns an empty string, not a 404.
			return styleSet.Values
				.Select(entry => entry.Uri)
				.FirstOrDefault(uri => !string.IsNullOrWhiteSpace(uri)) ?? "";
		}

		[HttpPost("{phase}/{name}/v2/provision")]
		[ProducesResponseType(typeof(StyleSet), 200)]
		[ProducesResponseType(typeof(string), 404)]
		public IActionResult ProvisionStyleSetV2([FromRoute] SetPhaseType phase, [FromRoute] string name)
		{
			// Provisioning runs before the lookup, so for a name that does not exist,
			// ProvisionStyleSet is still called before the 404 is returned.
			_styleV2ProvisioningService.ProvisionStyleSet(phase, name);

			var styleSet = _styleSetManager.GetStyleSet(phase, name, StyleSetLoadingMode.OnLoadRaw);
			if (styleSet == null)
			{
				return NotFound($"Style set with name '{name}' was not found.");
			}

			// The response is the registry's release view of the set, not the raw StyleSet.
			return Ok(_styleEditorV2Registry.CreateReleaseView(styleSet));
		}

		/// <summary>
		/// Retrieves the style set details by name.
		/// </summary>
		/// <param name="phase">The phase of the style set to retrieve, e.g., 'Preset'.</param>
		/// <param name="name">The name of the style set to retrieve.</param>
		/// <returns>The style set details, or an error response if not found or invalid input.</returns>
		/// <response code="200">Returns the style set.</response>
		/// <response code="400">Invalid name provided.</response>
		/// <response code="404">Style set not found.</response>
		[HttpGet("{phase}/{name}")]
		[ProducesResponseType(typeof(StyleSet), 200)]
		[ProducesResponseType(typeof(string), 404)]
		[ProducesResponseType(typeof(string), 400)]
		public IActionResult GetStyleSetByName([FromRoute] SetPhaseType phase, [FromRoute] string name)
		{
			if (string.IsNullOrWhiteSpace(name))
			{
				return BadRequest("Style set name cannot be empty.");
			}

			var styleSet = _styleSetManager.GetStyleSet(phase, name, StyleSetLoadingMode.OnLoadRaw);
			if (styleSet == null)
			{
				return NotFound($"Style set with name '{name}' was not found.");
			}

			return Ok(_styleEditorV2Registry.CreateReleaseView(styleSet));
		}

		/// <summary>
		/// Creates a new StyleSet.
		/// </summary>
		/// <param name="styleSet">The style set to create.</param>
		/// <returns>A response indicating the result of the creation operation.</returns>
		/// <response code="200">If the style set was created successfully.</response>
		/// <response code="400">If a style set with the same name already exists.</response>
		/// <response code="500">If there is an error while saving the style set.</response>
		[HttpPost]
		[ProducesResponseType(typeof(string), 200)]
		[ProducesResponseType(typeof(string), 500)]
		public IActionResult CreateStyleSet([FromBody] StyleSet styleSet)
		{
			try
			{
				// Phase and name are taken from the body. Any exception other than
				// ArgumentException, including one raised on a null body, becomes a 500.
				if (StyleSetNameExists(styleSet.Phase, styleSet.Name))
				{
					return BadRequest($"Style set with name '{styleSet.Name}' already exists.");
				}

				var createdSet = _styleSetManager.CreateStyleSet(styleSet.Phase, styleSet.Name, styleSet);
				// On success this returns a message string, not the created set as the route-based
				// CreateSet does.
				return Ok($"Style set '{createdSet.Name}' created successfully.");
			}
			catch (ArgumentException ex)
			{
				return BadRequest(ex.Message);
			}
			catch (Exception ex)
			{
				return StatusCode(500, $"An error occurred while saving the style set: {ex.Message}");
			}
		}
	}
}
